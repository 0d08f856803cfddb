/*
 * Abstract base for the child nodes that GetNext returns during a tree walk.
 */
namespace BRANELOR.Cyrarex.Core
{
	public abstract class KeywordSyntaxSubItem : KeywordSyntaxBase
	{
		protected KeywordSyntaxSubItem()
		{
		}
	}
}
