/*
 * Stand-in for seabed.dll, the maker's native seabed generator (seabed_generate), which cannot be
 * had here. SeabedFile.Save writes the seabed file and then calls seabed_generate with its path.
 * The real generator meshes the seabed and records its result in the file. This stand-in meshes
 * nothing: it records "no error" (0) as the result code of the file (the byte at the start of
 * record 9, after the header, the notes and the counts record) and answers 0, or answers 3 (the
 * file could not be opened) when it cannot open the file.
 *
 * Build (Linux): gcc -shared -fPIC -o libseabed.so seabed.c
 */
#include <stdio.h>

#define RESULT_OFFSET (8 * 32)
#define ERROR_NONE 0
#define ERROR_OPEN 3

void seabed_generate(int filePathLength, const char *filePath, int *problemCodeGenerated, int *problemTypeCode)
{
    FILE *f = fopen(filePath, "r+b");
    (void)filePathLength;
    *problemTypeCode = 0;
    if (f == NULL)
    {
        *problemCodeGenerated = ERROR_OPEN;
        return;
    }
    fseek(f, RESULT_OFFSET, SEEK_SET);
    fputc(ERROR_NONE, f);
    fclose(f);
    *problemCodeGenerated = ERROR_NONE;
}
