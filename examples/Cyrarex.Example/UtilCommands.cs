using System;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Util;

namespace Cyrarex.Example
{
    /// <summary>
    /// util config FILE KEY [VALUE]  - reads (or writes, then reads back) an appSettings key of a .config file.
    /// util import FILE [COLUMNS]    - imports a delimited text file (comma, semicolon or tab; '#' comments;
    ///                                 double quotes kept together) and prints one row per line, cells separated by '|'.
    /// </summary>
    internal static class UtilCommands
    {
        public static int Run(string[] args)
        {
            if (args.Length >= 4 && args[1] == "config")
                return Config(Path.GetFullPath(args[2]), args[3], args.Length > 4 ? args[4] : null);
            if (args.Length >= 3 && args[1] == "import")
                return Import(args[2], args.Length > 3 ? int.Parse(args[3]) : 10);
            Console.WriteLine("usage: util config FILE KEY [VALUE] | util import FILE [COLUMNS]");
            return 1;
        }

        private static int Config(string path, string key, string value)
        {
            var file = ConfigFile.AccessConfigFile(path);
            try
            {
                if (value != null)
                    file[key] = value;
                Console.WriteLine("{0} = {1}", key, file[key] ?? "(not set)");
                return 0;
            }
            finally
            {
                file.Dispose();
            }
        }

        private static int Import(string path, int maxCols)
        {
            var data = new TextImportWizardData
            {
                UseCommentCustom = true,
                CustomCommentString = "#",
                RespectDoubleQuotes = true,
                StripQuotes = true,
                UseCommaDelimiter = true,
                UseSemicolonDelimiter = true,
                UseTabDelimiter = true,
            };
            string[][] rows = TextImportWizard.TextTransform(File.ReadAllLines(path), maxCols, data, 14);
            foreach (string[] row in rows)
            {
                int used = row.Length;
                while (used > 0 && string.IsNullOrEmpty(row[used - 1]))
                    used--;
                Console.WriteLine(string.Join("|", row.Take(used)));
            }
            return 0;
        }
    }
}
