using System;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.DynDispImage;

namespace Cyrarex.Example
{
    /// <summary>
    /// `model &lt;keyword file&gt;`: opens the file's keyword document model (KeywordDocumentDM) and
    /// prints the issues of the licence and syntax checks, its sections, each line's kind with its
    /// first issue, and the element force sources
    /// the 3D display can colour by (ModelForceValuesSource).
    /// </summary>
    internal static class ModelCommands
    {
        public static int Model(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Cyrarex.Example model <keyword file>");
                return 1;
            }
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromFile(args[1]);
            if (storage == null)
            {
                Console.WriteLine("cannot read " + args[1]);
                return 1;
            }
            // The checks the file model runs (KeywordFileDM.CheckLicenseAndSyntax), as its issues.
            foreach (Issue issue in storage.ValidateLicense().Concat(storage.ValidateSyntax(Path.GetDirectoryName(Path.GetFullPath(args[1])))))
            {
                var issueDM = new IssueDM(issue);
                Console.WriteLine("issue line " + issueDM.Line + " " + issueDM.Level + ": " + issueDM.Message);
            }
            var document = new KeywordDocumentDM(storage, null);
            Console.WriteLine("sections: " + string.Join(", ", document.Children.OfType<KeywordDocumentSectionDM>().Select(s => s.Name)));
            for (int n = 1; document.GetLine(n) != null; n++)
            {
                KeywordLineDM line = document.GetLine(n);
                Console.WriteLine(n + " " + line.LineType + (line.HasIssues ? " " + line.TopIssueLevel + ": " + line.TopIssue : string.Empty));
            }
            var forces = new ModelForceValuesSource();
            foreach (ElementColourChoice choice in Enum.GetValues(typeof(ElementColourChoice)))
            {
                string description = forces.GetElementForceDescription(choice);
                if (description != null)
                    Console.WriteLine("force " + choice + ": " + description);
            }
            return 0;
        }
    }
}
