using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// types for syntax lines
	/// </summary>
	[XmlType(AnonymousType = true)]
	[Serializable]
	public enum SyntaxLineType
	{
		/// <summary>
		/// unmatched keyword - this is only used internally at this time.
		/// </summary>
		Unmatched,

		/// <summary>
		/// successfully matched
		/// </summary>
		Matched,

		/// <summary>
		/// comment line
		/// </summary>
		Comment,

		/// <summary>
		/// keyword line consisting only of whitepsace (must have a valid keyword).
		/// </summary>
		WhiteSpace,
		
		/// <summary>
		/// not a comment line, did not start with a carriage return etc
		/// </summary>
		Keyword,
		
		/// <summary>
		/// section header line
		/// </summary>
		Section,

		/// <summary>
		/// preprocessor directive, starting with '^'.
		/// </summary>
		PreprocessorDirective,
	};
}
