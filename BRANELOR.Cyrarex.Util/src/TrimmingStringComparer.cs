/*
 * Compares and hashes strings after trimming a set of characters from both ends, then passes the
 * trimmed strings to one of the framework's StringComparer instances. Equality is defined as
 * Compare returning zero. Hashing trims the same way through the same comparer, so strings that
 * compare equal get equal hashes. Example: with Ordinal and no characters given, " abc " and "abc"
 * compare equal, because String.Trim with an empty array trims white space.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TrimmingStringComparer : IComparer<string>, IEqualityComparer<string>, IComparer, IEqualityComparer
    {
        private char[] _charsToTrim;
        private StringComparer _comparer;

        /// <summary>
        /// Any StringComparison value outside the listed cases falls back to OrdinalIgnoreCase. The
        /// array is stored as passed.
        /// </summary>
        public TrimmingStringComparer(StringComparison comparison, params char[] charsToTrim)
        {
            _charsToTrim = charsToTrim;

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    _comparer = StringComparer.CurrentCulture;
                    break;
                case StringComparison.CurrentCultureIgnoreCase:
                    _comparer = StringComparer.CurrentCultureIgnoreCase;
                    break;
                case StringComparison.InvariantCulture:
                    _comparer = StringComparer.InvariantCulture;
                    break;
                case StringComparison.InvariantCultureIgnoreCase:
                    _comparer = StringComparer.InvariantCultureIgnoreCase;
                    break;
                case StringComparison.Ordinal:
                    _comparer = StringComparer.Ordinal;
                    break;
                case StringComparison.OrdinalIgnoreCase:
                default:
                    _comparer = StringComparer.OrdinalIgnoreCase;
                    break;
            }
        }

        /// <summary>
        /// Each of these properties returns a new instance that passes no characters, which means
        /// white space is trimmed.
        /// </summary>
        public static TrimmingStringComparer CurrentCulture
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.CurrentCulture);
            }
        }

        public static TrimmingStringComparer CurrentCultureIgnoreCase
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public static TrimmingStringComparer InvariantCulture
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.InvariantCulture);
            }
        }

        public static TrimmingStringComparer InvariantCultureIgnoreCase
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public static TrimmingStringComparer Ordinal
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.Ordinal);
            }
        }

        public static TrimmingStringComparer OrdinalIgnoreCase
        {
            get
            {
                return new TrimmingStringComparer(StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Objects that are not strings become null through the as-cast and are compared as null.
        /// </summary>
        public int Compare(object x, object y)
        {
            return this.Compare(x as string, y as string);
        }

        bool IEqualityComparer.Equals(object a, object b)
        {
            return this.Equals(a as string, b as string);
        }

        public int GetHashCode(object obj)
        {
            return this.GetHashCode(obj as string);
        }

        public int Compare(string x, string y)
        {
            return _comparer.Compare(TrimString(x), TrimString(y));
        }

        public bool Equals(string x, string y)
        {
            return this.Compare(x, y) == 0;
        }

        /// <summary>
        /// A null string reaches the framework comparer unchanged, and StringComparer.GetHashCode
        /// throws ArgumentNullException for a null argument.
        /// </summary>
        public int GetHashCode(string str)
        {
            return _comparer.GetHashCode(TrimString(str));
        }

        /// <summary>
        /// Null passes through as null, so Compare still sees null and orders it before any string.
        /// </summary>
        private string TrimString(string strObj)
        {
            if (strObj != null)
            {
                return strObj.Trim(_charsToTrim);
            }

            return null;
        }
    }
}
