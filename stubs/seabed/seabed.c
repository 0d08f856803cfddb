/*
 * Stand-in for seabed.dll, the maker's native seabed generator (seabed_generate), which cannot be
 * had here. SeabedFile.Save writes the seabed file (header, notes, counts record, result record,
 * zero counts of the generated sections, user points) and then calls seabed_generate with its path.
 * The real generator meshes the seabed, writes the generated sections and records its result in
 * the file. This stand-in meshes nothing: it records "no error" (0) as the file's result (the byte
 * at the start of record 9), leaves the generated sections empty, adds the per-point values the
 * loader reads after the points (slopes, adjacency) as zeros, and answers 0; it answers 3 (the file
 * could not be opened) when it cannot open the file.
 *
 * Build (Linux): gcc -shared -fPIC -o libseabed.so seabed.c
 */
#include <stdio.h>
#include <string.h>

#define RECORD 32
#define COUNTS_OFFSET (7 * RECORD + 4)   /* seabed type, then the number of user points */
#define RESULT_OFFSET (8 * RECORD)
#define ERROR_NONE 0
#define ERROR_OPEN 3

void seabed_generate(int filePathLength, const char *filePath, int *problemCodeGenerated, int *problemTypeCode)
{
    char zeros[RECORD];
    int numPoints = 0;
    long i, size;
    FILE *f = fopen(filePath, "r+b");
    (void)filePathLength;
    *problemTypeCode = 0;
    if (f == NULL)
    {
        *problemCodeGenerated = ERROR_OPEN;
        return;
    }
    fseek(f, COUNTS_OFFSET, SEEK_SET);
    if (fread(&numPoints, sizeof numPoints, 1, f) != 1 || numPoints < 0)
        numPoints = 0;
    fseek(f, RESULT_OFFSET, SEEK_SET);
    fputc(ERROR_NONE, f);
    /* At most three values per point, plus the record padding of each section. */
    memset(zeros, 0, sizeof zeros);
    size = 12L * numPoints + 8L * RECORD;
    fseek(f, 0, SEEK_END);
    for (i = 0; i < size; i += RECORD)
        fwrite(zeros, 1, RECORD, f);
    fclose(f);
    *problemCodeGenerated = ERROR_NONE;
}
