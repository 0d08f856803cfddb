using System;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;

namespace Cyrarex.Example
{
    /// <summary>
    /// menus FILE - parses a keyword file, imports it into menus, prints the menus (one line per row)
    ///              and generates the keywords back from the menus into the file's storage.
    /// </summary>
    internal static class MenuCommands
    {
        public static int Menus(string[] args)
        {
            KeywordFileStorage storage = KeywordCommands.Load(args, "menus", out _);
            if (storage == null)
            {
                return 1;
            }

            GuiFileStorage menus = KeywordParser.MenuFileStorageFromKeywordStorage(storage);
            foreach (GuiFileSectionStorage section in menus.Content)
            {
                Console.WriteLine("$" + section.Name);
                foreach (MenuStorage menu in section.Content)
                {
                    Console.WriteLine("  " + menu.MenuDefinition.Name);
                    foreach (MenuStorageRow row in menu.Content)
                    {
                        var cells = new System.Collections.Generic.List<string>();
                        for (int i = 0; i < row.Content.Count; i++)
                            cells.Add(menu.MenuDefinition.SlotDefinition[i].Name + "=" + row.Content[i].Value);
                        Console.WriteLine("    " + string.Join(", ", cells));
                    }
                }
            }

            // section by section, so the keywords no menu holds stay as they are
            foreach (GuiFileSectionStorage section in menus.Content)
                KeywordParser.UpdateKeywordStorage(section.Content.ToList(), section, menus, storage);
            Console.WriteLine("--- generated back:");
            Console.WriteLine(KeywordToTextConverter.ConvertToText(storage, false));
            return 0;
        }
    }
}
