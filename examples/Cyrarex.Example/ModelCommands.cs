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
    /// first issue, its menu model (MenuDocumentDM: menus, columns, rows), and, from the force results beside
    /// the file (ModelForceValuesSource), each element force the 3D display can colour by: its description,
    /// units and ranges.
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
            var menus = new MenuDocumentDM(KeywordParser.MenuFileStorageFromKeywordStorage(storage, false), null);
            foreach (MenuDocumentSectionDM section in menus.Children)
            {
                foreach (MenuDM menu in section.Children)
                {
                    Console.WriteLine("menu " + section.Name + "/" + menu.Name + " (" + string.Join(", ", menu.Columns.Select(c => c.Name)) + ")");
                    foreach (MenuRowDM row in menu.Children)
                        Console.WriteLine("  " + row.ToCSVText(false));
                }
            }
            // The force results beside the keyword file, as ModelVisualDM points its source at them.
            var forces = new ModelForceValuesSource();
            forces.SetDatabase(Path.GetFullPath(args[1]));
            var choices = Enum.GetValues(typeof(ElementColourChoice)).Cast<ElementColourChoice>()
                .Where(c => c != ElementColourChoice.NoColour && forces.ElementForceVariableAvailable(c)).ToList();
            if (choices.Count == 0)
                Console.WriteLine("force: no element force results beside " + args[1]);
            foreach (ElementColourChoice choice in choices)
            {
                // Each element's range is a (min, max) pair.
                float[] ranges = forces.GetElementForceRanges(choice) ?? new float[0];
                Console.WriteLine("force " + choice + ": " + forces.GetElementForceDescription(choice) + " (" + forces.GetElementForceUnits(choice) + "), ranges "
                    + string.Join(", ", Enumerable.Range(0, ranges.Length / 2).Select(i => ranges[2 * i] + " to " + ranges[2 * i + 1])));
            }
            return 0;
        }
    }
}
