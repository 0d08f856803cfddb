using System;
using System.Drawing;
using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// An ARGB colour of bytes; a value type, compared by value (usable as a dictionary key). No
    /// WPF type is used, so it runs where WPF is absent.
    /// </summary>
    public struct BRANELORColour
    {
        public BRANELORColour(byte a, byte r, byte g, byte b)
            : this()
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        /// <summary>
        /// Reads a colour name ("Gray", "Red", ...) or HTML hex "#RRGGBB" / "#AARRGGBB" (opaque when
        /// no alpha is given). Throws FormatException on anything else.
        /// </summary>
        public static BRANELORColour FromString(string colour)
        {
            string text = (colour ?? string.Empty).Trim();
            uint argb;
            if (text.StartsWith("#") && (text.Length == 7 || text.Length == 9)
                && uint.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
            {
                if (text.Length == 7)
                    argb |= 0xFF000000;
                return new BRANELORColour((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }

            Color named = Color.FromName(text);
            if (!named.IsKnownColor)
                throw new FormatException("Unknown colour: " + colour);

            return new BRANELORColour(named.A, named.R, named.G, named.B);
        }

        /// <summary>
        /// The colour packed as ARGB: (A &lt;&lt; 24) + (R &lt;&lt; 16) + (G &lt;&lt; 8) + B.
        /// </summary>
        public int ToInt()
        {
            return (A << 24) + (R << 16) + (G << 8) + B;
        }
    }
}
