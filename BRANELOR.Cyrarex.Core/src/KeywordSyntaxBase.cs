using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// Base of every node in a keyword syntax tree. Children are walked with GetHeadPosition and
	/// GetNext; the parent link is set only by EstablishParentRelationships.
	/// </summary>
	public abstract class KeywordSyntaxBase
	{
		private KeywordSyntaxBase syntaxTreeParent;

		private string helpContextBookmark;

		public string HelpContextBookmark
		{
			get { return helpContextBookmark; }
			set { helpContextBookmark = value; }
		}

		public abstract KeywordStorageBase CreateAppropriateStorage(
			BRANELOR.Cyrarex.Units.UnitSystem unitSystem);

		protected KeywordSyntaxBase()
		{
		}

		/// <summary>
		/// Default for leaf nodes: a null position means there are no children to walk.
		/// </summary>
		public virtual KeywordSyntaxBasePosition GetHeadPosition()
		{
			return null;
		}

		public virtual KeywordSyntaxSubItem GetNext(ref KeywordSyntaxBasePosition Pos)
		{
			return null;
		}

		/// <summary>
		/// Starts at index 0 of the first non-empty list, checked in the order lines, sections,
		/// optionals, mixed. It returns null when all four are null or empty. A non-null but empty
		/// array is passed over.
		/// </summary>
		protected KeywordSyntaxBasePosition GetHeadPositionFrom(
			KeywordLineSyntax[] Lines,
			KeywordSectionSyntax[] Sections,
			KeywordOptionalSyntax[] Optionals,
			Object[] Mixed)
		{
			KeywordSyntaxBasePosition pos = new KeywordSyntaxBasePosition();
			pos.Index = 0;
			if (Lines != null && Lines.Length > 0)
			{
				pos.Area = KeywordSyntaxBaseArea.Lines;
			}
			else if (Sections != null && Sections.Length > 0)
			{
				pos.Area = KeywordSyntaxBaseArea.Sections;
			}
			else if (Optionals != null && Optionals.Length > 0)
			{
				pos.Area = KeywordSyntaxBaseArea.Optionals;
			}
			else if (Mixed != null && Mixed.Length > 0)
			{
				pos.Area = KeywordSyntaxBaseArea.Mixed;
			}
			else
			{
				return null;
			}

			return pos;
		}

		/// <summary>
		/// Returns the item at Pos and advances Pos in place. When a list is used up, Pos moves to
		/// the head of the next non-empty list; after the last one it becomes null. Example: 2 lines
		/// and 1 section give line 0, line 1, section 0, then Pos is null.
		/// </summary>
		protected KeywordSyntaxSubItem GetNextFrom(ref KeywordSyntaxBasePosition Pos,
			KeywordLineSyntax[] Lines,
			KeywordSectionSyntax[] Sections,
			KeywordOptionalSyntax[] Optionals,
			Object[] Mixed)
		{
			if (Pos == null)
			{
				return null;
			}

			KeywordSyntaxSubItem nextItem = null;

			int lineLength = Lines == null ? 0 : Lines.GetLength(0);
			int sectionLength = Sections == null ? 0 : Sections.GetLength(0);
			int optionalLength = Optionals == null ? 0 : Optionals.GetLength(0);
			int mixedLength = Mixed == null ? 0 : Mixed.GetLength(0);

			if (Pos.Area == KeywordSyntaxBaseArea.Lines && lineLength > Pos.Index)
			{
				nextItem = Lines[Pos.Index];
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Sections && sectionLength > Pos.Index)
			{
				nextItem = Sections[Pos.Index];
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Optionals && optionalLength > Pos.Index)
			{
				nextItem = Optionals[Pos.Index];
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Mixed && mixedLength > Pos.Index)
			{
				// Mixed entries that are not a KeywordSyntaxSubItem are passed over.
				while (nextItem == null && mixedLength > Pos.Index)
				{
					nextItem = Mixed[Pos.Index] as KeywordSyntaxSubItem;
					if (nextItem == null)
					{
						Pos.Index++;
					}
				}
			}

			if (nextItem == null)
			{
				Pos = null;
				return null;
			}

			// Alter the position to reflect the next position to be returned.
			Pos.Index++;
			while (Pos.Area == KeywordSyntaxBaseArea.Mixed && Pos.Index < mixedLength &&
				!(Mixed[Pos.Index] is KeywordSyntaxSubItem))
			{
				Pos.Index++;
			}
			if (Pos.Area == KeywordSyntaxBaseArea.Lines && Pos.Index >= lineLength)
			{
				Pos = GetHeadPositionFrom(null, Sections, Optionals, Mixed);
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Sections && Pos.Index >= sectionLength)
			{
				Pos = GetHeadPositionFrom(null, null, Optionals, Mixed);
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Optionals && Pos.Index >= optionalLength)
			{
				Pos = GetHeadPositionFrom(null, null, null, Mixed);
			}
			else if (Pos.Area == KeywordSyntaxBaseArea.Mixed && Pos.Index >= mixedLength)
			{
				Pos = null;
			}

			// Return the found item.
			return nextItem;
		}

		/// <summary>
		/// Pre-order step: the first child if there is one, otherwise the next sibling of the
		/// nearest ancestor that has one. This depends on the parent links set by
		/// EstablishParentRelationships.
		/// </summary>
		public KeywordSyntaxBase NextSyntaxTreeItem()
		{
			// Does this node have children?
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			if (pos != null)
			{
				return GetNext(ref pos);
			}

			// Are there children remaining to process after this node?
			KeywordSyntaxBase parent = syntaxTreeParent;
			KeywordSyntaxBase child = this;
			while (parent != null)
			{
				KeywordSyntaxBase nextChild = parent.ChildAfter(child);
				if (nextChild != null)
				{
					return nextChild;
				}
				child = parent;
				parent = parent.syntaxTreeParent;
			}

			return null;
		}

		// The parameter must be a member of this collection.
		public KeywordSyntaxBase ChildAfter(KeywordSyntaxBase Item)
		{
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			bool returnNext = false;
			while (pos != null)
			{
				KeywordSyntaxBase children = GetNext(ref pos);
				if (returnNext)
				{
					return children;
				}
				returnNext = (children == Item);
			}
			return null;
		}

		public KeywordSyntaxBase PreviousSyntaxTreeItem()
		{
			// Are there children remaining to process before this node?
			// Because children can come from one of four lists, the children must be
			// enumerated in order to determine which child occurred immediately before
			// this item.
			KeywordSyntaxBase parent = syntaxTreeParent;
			KeywordSyntaxBase child = this;
			while (parent != null)
			{
				KeywordSyntaxBasePosition pos = parent.GetHeadPosition();

				// The current item is the first child, so the parent must be the one returned.
				if (parent.GetNext(ref pos) == child)
				{
					return parent;
				}

				// Some other child does exist, but is there one before this one?
				KeywordSyntaxBase prevChild = parent.ChildBefore(child);
				if (prevChild != null)
				{
					// The item before this one is the deepest last descendant of the previous
					// sibling, not the sibling itself.
					return prevChild.LastSyntaxSubItem();
				}
				child = parent;
				parent = parent.syntaxTreeParent;
			}

			return null;
		}

		// The parameter must be a member of this collection.
		public KeywordSyntaxBase ChildBefore(KeywordSyntaxBase Item)
		{
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			KeywordSyntaxBase prevChildren = null;
			while (pos != null)
			{
				KeywordSyntaxBase children = GetNext(ref pos);
				if (children == Item)
				{
					return prevChildren;
				}
				prevChildren = children;
			}
			return null;
		}

		// This method should be overridden by anything that has a datakeyword as a child.
		// When a tag comes from a standard DataLineParser tag, the type (integer, string) of that
		// tag will already be known, however, keyword specific DataLineParser tags, will need to
		// become known so that the syntax can be corrected.
		internal virtual void DetermineTagInfo(string KeywordName,
			Dictionary<string, DataLineParser.TagType> TagInfo)
		{
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				// Assumes every child from GetNext is non-null; a null child would throw here.
				child.DetermineTagInfo(KeywordName, TagInfo);
			}
		}

		// The purpose of this function is to evaluate a template for internal
		// consistency.  When a specific condition would cause inconsistent or
		// uninterpretable behavior, it should be identified here.
		internal virtual bool Validate(string KeywordName,
			HashSet<String> TagNames,
			List<string> Errors)
		{
			bool returnValue = true;
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				// Uses &= so every child is validated and all errors are collected, rather than
				// stopping at the first failure.
				returnValue &= child.Validate(KeywordName, TagNames, Errors);
			}

			return returnValue;
		}

		// Returns true if the derived class defines a minimum.
		public virtual bool GetMinimumRequired(out int minimum)
		{
			minimum = 0;
			return false;
		}

		// Returns true if the derived class defines a maximum.
		public virtual bool GetMaximumAllowed(out int maximum)
		{
			maximum = 0;
			return false;
		}

		public bool CheckAgainstMinimum(int count)
		{
			int minimum;
			if (GetMinimumRequired(out minimum) == false)
			{
				// A minimum was not defined, so any count will do.
				return true;
			}
			else if (count >= minimum)
			{
				return true;
			}

			return false;
		}

		public bool CheckAgainstMaximum(int count)
		{
			int maximum;
			if (GetMaximumAllowed(out maximum) == false)
			{
				// A maximum was not defined, so any count will do.
				return true;
			}
			else if (count <= maximum)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Required only when a minimum is defined and is at least 1; a defined minimum of 0 is
		/// optional.
		/// </summary>
		internal virtual bool IsRequired()
		{
			int minimum;
			if (GetMinimumRequired(out minimum) == false)
			{
				return false;
			}
			else if (minimum < 1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Must run before any tree navigation or AssignHelpContextBookmarks, since those read
		/// syntaxTreeParent.
		/// </summary>
		protected virtual void EstablishParentRelationships(KeywordSyntaxBase Parent)
		{
			syntaxTreeParent = Parent;
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				child.EstablishParentRelationships(this);
			}
		}

		internal KeywordSyntaxBase SubItemParent()
		{
			return syntaxTreeParent;
		}

		/// <summary>
		/// Returns null when the top node is not a KeywordSyntax, and ComparePosition then throws.
		/// </summary>
		internal KeywordSyntax RootSyntaxTreeItem()
		{
			if (syntaxTreeParent == null)
			{
				// At the root, the only "syntax tree" item that can point back to
				// this item is the KeywordSyntax class.
				return this as KeywordSyntax;
			}

			return syntaxTreeParent.RootSyntaxTreeItem();
		}

		/// <summary>
		/// Orders two nodes of one tree by pre-order: -1 when P1 comes first, 1 when P2 does. Both
		/// location paths start at the root.
		/// </summary>
		public static int ComparePosition(KeywordSyntaxBase P1,
			KeywordSyntaxBase P2)
		{
			if (P1 == null || P2 == null)
			{
				throw new ArgumentNullException();
			}

			if (P1 == P2)
			{
				return 0;
			}

			KeywordSyntax P1Root = P1.RootSyntaxTreeItem();
			KeywordSyntax P2Root = P2.RootSyntaxTreeItem();

			if (P1Root == null || P2Root == null || P1Root != P2Root)
			{
				// Cross tree comparison is not supported.
				throw new InvalidOperationException();
			}

			List<KeywordSyntaxBase> P1Loc = new List<KeywordSyntaxBase>();
			List<KeywordSyntaxBase> P2Loc = new List<KeywordSyntaxBase>();

			P1Root.FindSyntaxItemLocation(P1, ref P1Loc);
			// Both paths are searched from P1Root, which equals P2Root after the check above.
			P1Root.FindSyntaxItemLocation(P2, ref P2Loc);
			P1Loc.Add(P1);
			P2Loc.Add(P2);

			// Level 0 is the shared root, so the comparison starts at level 1.
			int CurrentLevel = 1;
			while (CurrentLevel < P1Loc.Count && CurrentLevel < P2Loc.Count)
			{
				if (P1Loc[CurrentLevel] != P2Loc[CurrentLevel])
				{
					// The first level where the paths differ shares its parent at the level above;
					// whichever branch that parent lists first decides the order.
					KeywordSyntaxBase ContainerIL = P1Loc[CurrentLevel - 1];
					KeywordSyntaxBasePosition pos = ContainerIL.GetHeadPosition();
					while (pos != null)
					{
						var child = ContainerIL.GetNext(ref pos);
						if (child == P1Loc[CurrentLevel])
						{
							return -1;
						}
						else if (child == P2Loc[CurrentLevel])
						{
							return 1;
						}
					}
				}
				else
				{
					CurrentLevel++;
				}
			}

			if (P1Loc.Count == P2Loc.Count)
			{
				KeywordSyntaxBase ContainerIL = P1.SubItemParent();
				KeywordSyntaxBasePosition pos = ContainerIL.GetHeadPosition();
				while (pos != null)
				{
					var child = ContainerIL.GetNext(ref pos);
					if (child == P1)
					{
						return -1;
					}
					else if (child == P2)
					{
						return 1;
					}
				}
			}
			else if (P1Loc.Count < P2Loc.Count)
			{
				return -1;
			}

			return 1;
		}

		private KeywordSyntaxBase LastSyntaxSubItem()
		{
			// This function finds the last child of the last child of the last child

			KeywordSyntaxBasePosition pos = GetHeadPosition();
			KeywordSyntaxBase lastChild = this;

			while (pos != null)
			{
				KeywordSyntaxBase testChild = GetNext(ref pos);
				// Pos turns null only after the final child, so only that child is descended into.
				if (pos == null)
				{
					lastChild = testChild.LastSyntaxSubItem();
				}
			}

			return lastChild;
		}

		/// <summary>
		/// Walks up from this node, so the result is true when PossibleChild is this node or one of
		/// its ancestors.
		/// </summary>
		internal bool IsParentOf(KeywordSyntaxBase PossibleChild)
		{
			KeywordSyntaxBase testParent = this;
			while (testParent != null)
			{
				if (testParent == PossibleChild)
				{
					return true;
				}
				testParent = testParent.syntaxTreeParent;
			}

			return false;
		}

		public virtual bool FindSyntaxEntry(string EntryName, List<KeywordSyntaxBase> FindContext)
		{
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				List<KeywordSyntaxBase> TempContext = new List<KeywordSyntaxBase>();
				KeywordSyntaxSubItem child = GetNext(ref pos);
				TempContext.Add(this);
				if (child.FindSyntaxEntry(EntryName, TempContext) == true)
				{
					FindContext.AddRange(TempContext);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends the chain of ancestors from this node down to SyntaxItem's parent, but only on
		/// success; the item itself is not added. On failure Location is left unchanged.
		/// </summary>
		public bool FindSyntaxItemLocation(KeywordSyntaxBase SyntaxItem,
			ref List<KeywordSyntaxBase> Location)
		{
			List<KeywordSyntaxBase> TempLocation = new List<KeywordSyntaxBase>();
			if (this == SyntaxItem)
			{
				return true;
			}

			TempLocation.Add(this);
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			bool ItemFound = false;
			while (pos != null && ItemFound == false)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				ItemFound = child.FindSyntaxItemLocation(SyntaxItem, ref TempLocation);
			}
			if (ItemFound == true)
			{
				Location.AddRange(TempLocation);
			}

			return ItemFound;
		}

		protected void GetLinesAndLocations(
			ref Dictionary<KeywordLineSyntax, List<KeywordSyntaxBase>> LinesAndLocations)
		{
			List<KeywordLineSyntax> AllLines = new List<KeywordLineSyntax>();
			GetLines(AllLines);

			foreach (KeywordLineSyntax Line in AllLines)
			{
				List<KeywordSyntaxBase> Location = new List<KeywordSyntaxBase>();
				if (FindSyntaxItemLocation(Line, ref Location) == true)
				{
					// Dictionary.Add throws if the same line object is reached twice.
					LinesAndLocations.Add(Line, Location);
				}
			}
		}

		protected virtual void GetLines(List<KeywordLineSyntax> Lines)
		{
			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				child.GetLines(Lines);
			}
		}

		internal virtual void AssignHelpContextBookmarks()
		{
			if (HelpContextBookmark == null || HelpContextBookmark.Length < 1)
			{
				// Inherits the parent's bookmark when none is set. At the root syntaxTreeParent is
				// null, so the root must already have a bookmark.
				HelpContextBookmark = syntaxTreeParent.HelpContextBookmark;
			}

			KeywordSyntaxBasePosition pos = GetHeadPosition();
			while (pos != null)
			{
				KeywordSyntaxSubItem child = GetNext(ref pos);
				child.AssignHelpContextBookmarks();
			}
		}
	}
}
