using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The names of colours in model files: the standard named colours, and the automatic colours
    /// that older files wrote by number.
    /// </summary>
    public static class ColourNamer
    {
        /// <summary>The name of automatic colour n is this followed by n in <see cref="AutoColourNumberFormat"/>.</summary>
        public const string AutoColourName = "Auto";

        public const string AutoColourNumberFormat = "00";

        private static readonly string[] Names =
        {
            "Black", "White", "Maroon", "Green", "Olive", "Navy", "Purple", "Teal",
            "Silver", "Yellow", "Blue", "Fuchsia", "Aqua", "Gray", "Red", "Lime"
        };

        /// <summary>The standard colours, by name.</summary>
        public static IEnumerable<Tuple<string, BRANELORColour>> StandardColourNames
        {
            get { return Names.Select(n => Tuple.Create(n, BRANELORColour.FromString(n))); }
        }

        /// <summary>
        /// The standard spelling of a colour name, matched case-insensitively; other names are
        /// returned as given.
        /// </summary>
        public static string GetStandardColourName(string name)
        {
            return Names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) ?? name;
        }
    }
}
