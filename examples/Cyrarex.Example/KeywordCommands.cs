using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;

namespace Cyrarex.Example
{
    /// <summary>
    /// keywords FILE - parses a keyword file (includes resolved, parameters and expressions evaluated),
    ///                 prints the licence and syntax issues with their lines, then writes the file back.
    /// </summary>
    internal static class KeywordCommands
    {
        public static int Keywords(string[] args)
        {
            string path;
            KeywordFileStorage storage = Load(args, "keywords", out path);
            if (storage == null)
            {
                return 1;
            }

            List<Issue> issues = storage.ValidateLicense();
            issues.AddRange(storage.ValidateSyntax(Path.GetDirectoryName(path)));
            Console.WriteLine("{0} issue(s):", issues.Count);
            foreach (Issue issue in issues.OrderBy(i => i.Line))
            {
                Console.WriteLine("  line {0}: {1}: {2}", issue.Line, issue.Level, issue.Description);
            }

            Console.WriteLine("parameters: " + string.Join(", ", storage.EvaluatedParameters.Select(p => p.Key + " = " + p.Value.StringValue)));
            Console.WriteLine("--- written back:");
            Console.WriteLine(KeywordToTextConverter.ConvertToText(storage, false));
            return issues.Any(i => i.Level == IssueLevels.Error) ? 2 : 0;
        }

        /// <summary>
        /// Loads the templates and parses the file named by args[1]; prints why and gives null when it can't.
        /// </summary>
        internal static KeywordFileStorage Load(string[] args, string command, out string path)
        {
            path = null;
            if (args.Length < 2)
            {
                Console.WriteLine("usage: " + command + " FILE");
                return null;
            }

            if (!KeywordTemplateInfo.LoadRules())
            {
                Console.WriteLine("the keyword templates did not load");
                return null;
            }

            path = Path.GetFullPath(args[1]);
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromFile(path, true, null, (message, line) => Console.WriteLine("read: {0} (line {1})", message, line));
            if (storage == null)
            {
                Console.WriteLine("cannot read " + path);
            }
            return storage;
        }
    }
}
