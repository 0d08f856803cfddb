namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// types of where a keyword is mapped
	/// </summary>
	public enum KeywordSyntaxBaseArea
	{
		/// <summary>
		/// it's a keyword line definition
		/// </summary>
		Lines,

		/// <summary>
		/// it's a section line
		/// </summary>
		Sections,

		/// <summary>
		/// it's a optional line
		/// </summary>
		Optionals,

		/// <summary>
		/// some combination between the previous types of lines
		/// </summary>
		Mixed,
	}
}
