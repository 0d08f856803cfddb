/*
 * Compares, equates and hashes names after trimming the whitespace around them and stripping every
 * leading reserved prefix character, then hands the result to an invariant-culture StringComparer.
 * Each static property builds a fresh instance pairing one prefix (space, '*', '$' or '#') with
 * case-sensitive or case-insensitive comparison. For example, SectionIgnoreCase treats " $$Main"
 * and "main" as equal, since both become "Main" or "main" before comparing. The non-generic
 * overloads cast their arguments with as, so a non-string object is handled as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.InteropServices;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[ComVisible(true)]
	public class NameComparer : IComparer<string>, IEqualityComparer<string>, IComparer, IEqualityComparer
	{
		private char _reservedPrefix;

		private StringComparer _comparer;

		/// <summary>
		/// Instances come from the static properties below, which set both fields.
		/// </summary>
		protected NameComparer()
		{
		}

		public static NameComparer Default
		{
			get
			{
				NameComparer nc = new NameComparer();

				// A space prefix is already removed by Trim, so the Default comparers only trim
				// whitespace.
				nc._reservedPrefix = ' ';
				nc._comparer = StringComparer.InvariantCulture;

				return nc;
			}
		}

		public static NameComparer DefaultIgnoreCase
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = ' ';
				nc._comparer = StringComparer.InvariantCultureIgnoreCase;

				return nc;
			}
		}

		public static NameComparer Keyword
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '*';
				nc._comparer = StringComparer.InvariantCulture;

				return nc;
			}
		}

		public static NameComparer KeywordIgnoreCase
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '*';
				nc._comparer = StringComparer.InvariantCultureIgnoreCase;

				return nc;
			}
		}

		public static NameComparer Section
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '$';
				nc._comparer = StringComparer.InvariantCulture;

				return nc;
			}
		}

		public static NameComparer SectionIgnoreCase
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '$';
				nc._comparer = StringComparer.InvariantCultureIgnoreCase;

				return nc;
			}
		}

		public static NameComparer Directive
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '#';
				nc._comparer = StringComparer.InvariantCulture;

				return nc;
			}
		}

		public static NameComparer DirectiveIgnoreCase
		{
			get
			{
				NameComparer nc = new NameComparer();

				nc._reservedPrefix = '#';
				nc._comparer = StringComparer.InvariantCultureIgnoreCase;

				return nc;
			}
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			return Compare(x as string, y as string);
		}

		bool IEqualityComparer.Equals(object x, object y)
		{
			return Equals(x as string, y as string);
		}

		public int GetHashCode(object obj)
		{
			return GetHashCode(obj as string);
		}

		#endregion

		#region IComparer<string> Members

		public int Compare(string x, string y)
		{
			return _comparer.Compare(NormalizeParam(x), NormalizeParam(y));
		}

		public bool Equals(string x, string y)
		{
			return Compare(NormalizeParam(x), NormalizeParam(y)) == 0;
		}

		public int GetHashCode(string obj)
		{
			return _comparer.GetHashCode(NormalizeParam(obj));
		}

		#endregion

		private string NormalizeParam(string param)
		{
			if (param == null)
			{
				// Null passes through unchanged, so the underlying StringComparer decides how null
				// orders.
				return null;
			}

			// Trim runs first so whitespace before the prefix does not block it; TrimStart then
			// removes all leading copies of the prefix, while whitespace between prefix and name
			// and prefix characters later in the name are kept.
			return param.Trim().TrimStart(_reservedPrefix);
		}
	}
}
