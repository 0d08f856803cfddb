using System;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.DynDispImage;

namespace Cyrarex.Example
{
    /// <summary>
    /// `model &lt;keyword file&gt;`: opens the file as a model (KeywordFileDM) and prints its issues
    /// (licence and syntax checks), its menu sections and menus, and the element force sources the
    /// 3D display can colour by.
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
            var file = new KeywordFileDM(args[1]);
            Console.WriteLine("issues: " + file.OutputMessages.Count);
            foreach (IssueDM issue in file.OutputMessages)
                Console.WriteLine("  line " + issue.Line + " " + issue.Level + ": " + issue.Message);
            if (file.MenuDocumentModel != null)
            {
                foreach (var section in file.MenuDocumentModel.Children)
                {
                    Console.WriteLine("section " + section.Name);
                    foreach (var menu in section.Children)
                        Console.WriteLine("  menu " + menu.Name + " (" + menu.MenuType + ", " + menu.Children.Count + " rows)");
                }
            }
            var forces = new ModelForceValuesSource();
            foreach (ElementColourChoice choice in Enum.GetValues(typeof(ElementColourChoice)))
            {
                string description = forces.GetElementForceDescription(choice);
                if (description != null)
                    Console.WriteLine("force " + choice + ": " + description);
            }
            return file.State == ModelStates.Valid ? 0 : 1;
        }
    }
}
