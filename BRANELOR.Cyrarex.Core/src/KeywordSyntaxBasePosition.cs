/*
 * Cursor over a syntax node's child lists: Area names the list, Index the slot, walked Lines
 * through Mixed.
 */
using System;

namespace BRANELOR.Cyrarex.Core
{
	public enum KeywordSyntaxBaseArea
	{
		Lines,
		Sections,
		Optionals,
		Mixed
	}

	public class KeywordSyntaxBasePosition
	{
		public KeywordSyntaxBaseArea Area = KeywordSyntaxBaseArea.Lines;

		public int Index = 0;

		public KeywordSyntaxBasePosition()
		{
		}
	}
}
