/*
 * Holds one parsed keyword as an ordered list of child storages, mostly line storages, tied to the
 * keyword syntax it was built from and named after it. Once placed under a file, it subscribes to
 * that file's parameter and defined-item events and re-evaluates its entries' values and
 * constraints whenever they fire, and once right after attaching. Syntax validation checks the
 * keyword's own constraints before recursing into its children. Deserialization diffs another
 * storage's lines against its own and patches the line list; when lines were added, removed or
 * swapped, it passes the result through text and the parser to rebuild its content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
    ///<remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class KeywordStorage : KeywordStorageContainer
    {
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; it leaves the syntax, unit system and
        /// Name unset.
        /// </summary>
        public KeywordStorage()
        { }

        /// <summary>
        /// Name is copied from the syntax only when one is given; with a null syntax Name stays
        /// null, and OnGetHashCode cannot handle that.
        /// </summary>
        public KeywordStorage( KeywordSyntax Syntax, UnitSystem UnitSystem)
            : base(Syntax, UnitSystem)
        {
            if (Syntax != null )
            {
                this.Name = Syntax.Name;
            }
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get;
            set;
        }

        ///<remarks/>
        [XmlIgnore()]
        public KeywordSyntax Syntax
        {
            // Null when the stored syntax is not a KeywordSyntax, for example after the
            // parameterless constructor.
            get { return _content as KeywordSyntax; }
        }

        /// <summary>
        /// The shared duplicate helper copies the container, and Name is then set on the copy so
        /// the clone keeps the keyword's name.
        /// </summary>
        internal override KeywordStorageBase FullContainerClone(bool IncludeExternalContent)
        {
            KeywordStorage returnValue = StorageContainerDuplicate<KeywordStorage>(this, IncludeExternalContent);

            returnValue.Name = this.Name;
            return returnValue;
        }

        /// <summary>
        /// curLine starts at 0 and the helper advances it through the ref argument as it walks the
        /// tree. lastLine is passed through unchanged; it defaults to -1, the same value
        /// ContentClone uses.
        /// </summary>
        public KeywordStorage DuplicateStructure(int lastLine = -1)
        {
            int curLine = 0;
            KeywordStorage returnValue = StorageContainerDuplicateStructure<KeywordStorage>(this, lastLine, ref curLine);

            returnValue.Name = this.Name;
            return returnValue;
        }

        /// <summary>
        /// Walks upward from the deepest last leaf and asks each container on the way to add
        /// candidate lines to the set. A container can set foundRegion to stop the climb, and
        /// reaching a KeywordStorage also ends it, so the search never goes above this keyword. The
        /// HashSet drops a candidate that more than one container offers.
        /// </summary>
        public HashSet<BRANELOR.Cyrarex.Core.GenWhatWhere> NextPossibleLines()
        {
            HashSet<BRANELOR.Cyrarex.Core.GenWhatWhere> nextPossibleLines = new HashSet<BRANELOR.Cyrarex.Core.GenWhatWhere>();

            KeywordStorageBase closestLeaf = GetLastStorageTreeLeaf();

            bool foundRegion = false;
            while (closestLeaf != null && !foundRegion)
            {
                KeywordStorageContainer container = closestLeaf as KeywordStorageContainer;

                if(container != null)
                {
                    container.NextPossibleLines(ref nextPossibleLines, ref foundRegion);
                }

                if (closestLeaf is KeywordStorage)
                {
                    // We're in a keyword storage but not contained within a section so we are done.
                    closestLeaf = null;
                }
                else
                {
                    closestLeaf = closestLeaf.GetParent<KeywordStorageContainer>();
                }
            }

            return nextPossibleLines;
        }

        /// <summary>
        /// The hash depends only on Name, so Name must be set before the storage is hashed; two
        /// keywords with the same name share a hash.
        /// </summary>
        protected override int OnGetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// This rule is narrower than the base rule: a keyword may sit only directly under a file
        /// section or a file, not inside another container.
        /// </summary>
        protected override bool IsValidParent(IStorageContainer value)
        {
            return value is KeywordFileSectionStorage || value is KeywordFileStorage;
        }

        /// <summary>
        /// Runs before TopContainer is replaced and detaches the handlers from the old file;
        /// otherwise the old file would keep re-evaluating entries of a keyword it no longer owns.
        /// </summary>
        protected override void OnTopContainerChanging(KeywordFileStorage value)
        {
            if (TopContainer != null)
            {
                TopContainer.ParametersChanged -= TopContainer_ParametersChanged;
                TopContainer.DefinedItemsChanged -= TopContainer_DefinedItemsChanged;
            }
        }

        /// <summary>
        /// Children update their TopContainer first, because UpdateTopContainer reads it from this
        /// parent. The handlers then attach to the new file and are invoked once directly, so
        /// values and constraints reflect the new file's parameters at once instead of after its
        /// next change event.
        /// </summary>
        protected override void OnTopContainerChanged()
        {
            Content.ForEach((item) => item.UpdateTopContainer());

            if (TopContainer != null)
            {
                TopContainer.ParametersChanged += TopContainer_ParametersChanged;
                TopContainer.DefinedItemsChanged += TopContainer_DefinedItemsChanged;

                TopContainer_ParametersChanged(null, new EventArgs());
                TopContainer_DefinedItemsChanged(null, new EventArgs());
            }
        }

        /// <summary>
        /// Returns false when any constraint of this keyword fires or any child reports a failure.
        /// Every child is still validated, so all issues are collected.
        /// </summary>
        internal override bool ValidateSyntax(List<Issue> Errors, string Section)
        {
            SyntaxIssues.Clear();

            //check the keyword syntax constraints against the current data
            if ((Syntax != null) && (Syntax.SyntaxConstraint != null))
            {
                //find the storage line actual number for issue reporting
                int lineNum = -1;

                //capture any error on the KeywordStorage itself first
                foreach(InvalidWhen constraint in Syntax.SyntaxConstraint)
                {
                    // Validate returning true means the InvalidWhen condition holds, so an issue
                    // is raised for it.
                    if (constraint.Validate(TopContainer, this.GetAncestor<KeywordFileSectionStorage>(), this))
                    {
                        // The line number is looked up only when the first issue is raised and
                        // reused for later ones; it stays -1 when nothing fires.
                        if (lineNum == -1)
                        {
                            lineNum = TopContainer.FindLineForStorage(this);
                        }
                        SyntaxIssues.Add(new Issue(constraint.ErrorMessage, IssueLevelConverter.Convert(constraint.Level), lineNum));
                    }
                }
            }

            //first, we store the keyword syntax issues into the return list
            Errors.AddRange(SyntaxIssues);

            // This keyword's own issues are already in Errors ahead of any child issue.
            // SyntaxIssues holds only this call's results because it was cleared at the top.
            bool allGood = (SyntaxIssues.Count == 0);
            using (WaitToReadLock()) //in case if another thread trying to change the list this causes as error
            {
                //now, deeper data nodes within this item, down to the last parameter level.
                foreach (KeywordStorageBase iter in Content)
                {
                    if (!iter.ValidateSyntax(Errors, Section))
                        allGood = false;
                }

            }
            return allGood;
        }

        /// <summary>
        /// Re-checks the constraints of every entry on every line without re-evaluating values. It
        /// is skipped while no file is attached or the file is temporary, and it holds the read
        /// lock while it walks the lines.
        /// </summary>
        void TopContainer_DefinedItemsChanged(object sender, EventArgs e)
        {
            if (TopContainer == null || TopContainer.IsTemporary)
                return;

            using (WaitToReadLock())
            {
                List<KeywordLineStorage> lines = GetLineList();
                foreach (KeywordLineStorage l in lines)
                {
                    l.Content.ForEach(e => e.EvaluateConstraints());
                }
            }
        }

        /// <summary>
        /// Puts a generated container into this keyword: the content of a container of this
        /// keyword's syntax joins this keyword, any other container is added as it is. Returns
        /// where the element went and the element, so the caller can take it out again.
        /// </summary>
        internal Tuple<KeywordStorageContainer, KeywordStorageBase> Clone(KeywordStorageContainer generated)
        {
            if (generated.HasSyntax(this.Syntax))
            {
                KeywordStorageBase last = null;
                // Iterates a copy of the generated content, so adding the items here cannot
                // disturb the enumeration; last stays null when the generated container is empty.
                foreach (KeywordStorageBase item in generated.Content.ToList())
                {
                    Content.Add(item);
                    last = item;
                }
                return new Tuple<KeywordStorageContainer, KeywordStorageBase>(this, last);
            }

            Content.Add(generated);
            return new Tuple<KeywordStorageContainer, KeywordStorageBase>(this, generated);
        }

        /// <summary>
        /// The evaluated values of the named entry over all lines of this keyword, in line order.
        /// </summary>
        internal IEnumerable<string> GetValueList(string entryName)
        {
            // ToList evaluates the values at call time, so the result does not follow later
            // changes to the entries.
            return GetLineList().SelectMany(l => l.GetEntryEvaluatedValues(entryName)).ToList();
        }

        /// <summary>
        /// The keyword's own line ("*NAME"), kept as the first line of its content.
        /// </summary>
        internal KeywordLineStorage FirstLine
        {
            // Null when content is empty or its first item is not a line.
            get { return Content.FirstOrDefault() as KeywordLineStorage; }
            // The setter inserts at the front instead of replacing, so any existing first line
            // moves to index 1.
            set { Content.Insert(0, value); }
        }

        /// <summary>
        /// Unlike the defined-items handler, this one re-evaluates each entry before checking its
        /// constraints, so the constraints see values computed from the new parameters.
        /// </summary>
        void TopContainer_ParametersChanged(object sender, EventArgs e)
        {
            if (TopContainer == null || TopContainer.IsTemporary)
                return;

            using (WaitToReadLock())
            {
                List<KeywordLineStorage> lines = GetLineList();
                foreach (KeywordLineStorage l in lines)
                {
                    foreach (KeywordEntryStorage entry in l.Content)
                    {
                        entry.Evaluate();
                        entry.EvaluateConstraints();
                    }
                }
            }
        }

        internal IEnumerable<string> FindSimilarKeywordValues(string value)
        {
            string searchValue = value;
            // Collects the similar entries of every line into one list in line order; duplicates
            // across lines are kept.
            return GetLineList().Aggregate(new List<string>(), (list, line) =>
            {
                list.AddRange(line.FindSimilarEntries(searchValue));
                return list;

            });
        }

        #region Serialization
        /// <summary>
        /// Merges another keyword storage into this one while this storage's comment, whitespace
        /// and preprocessor lines keep their places. Lines of the same syntax are updated in place.
        /// Content is rebuilt from text only when lines are deleted, inserted, or replaced by a
        /// line of another syntax.
        /// </summary>
        internal override void DoDeserialization(KeywordStorageBase data, UnitSystem unitSystem)
        {
            var otherStorage = data as KeywordStorage;

            if (otherStorage == null)
                return;

            List<KeywordLineStorage> currentList = GetLineList();
            List<KeywordLineStorage> sourceList = new List<KeywordLineStorage>();
            List<int> sourceIndexes = new List<int>();
            for (int i = 0; i < currentList.Count(); ++i)
            {
                KeywordLineStorage line = currentList[i];
                if (!(line.Type == SyntaxLineType.PreprocessorDirective || line.Type == SyntaxLineType.Comment ||
                    line.Type == SyntaxLineType.WhiteSpace))
                {
                    sourceList.Add(currentList[i]);
                    sourceIndexes.Add(i);
                }
            }

            var oldList = new BRANELOR.Cyrarex.Core.DiffList_KeywordLines(sourceList);
            // The other side keeps only Keyword and Matched lines, so its comments and other lines
            // are neither diffed nor copied.
            var newList =
            new BRANELOR.Cyrarex.Core.DiffList_KeywordLines(otherStorage.GetLineList().FindAll((are) => are.Type == SyntaxLineType.Keyword || are.Type == SyntaxLineType.Matched));

            // Create the engine and initialize it with old and new text
            DifferenceEngine.DiffEngine diff = new DifferenceEngine.DiffEngine();

            diff.ProcessDiff(oldList, newList, DifferenceEngine.DiffEngineLevel.SlowPerfect);

            //Get diff report
            var report = diff.DiffReport();

            //Get spans
            int indexOffset = 0;
            bool madeChanges = false;
            foreach (DifferenceEngine.DiffResultSpan span in report)
            {
                switch (span.Status)
                {
                    case DifferenceEngine.DiffResultSpanStatus.DeleteSource:
                        // Source element missing in the destination - Delete it from the original source file
                        for (int i = 0; i < span.Length; i++)
                        {
                            int sourceIndex = sourceIndexes[span.SourceIndex + i] + indexOffset;
                            indexOffset--;
                            currentList.RemoveAt(sourceIndex);
                        }
                        madeChanges = true;
                        break;
                    case DifferenceEngine.DiffResultSpanStatus.AddDestination:
                        // destination element is not present in original. We need to add it to the original source file.
                        int startPos = GetLineIndexFromStorageLineIndex(span.DestIndex, currentList);
                        for (int i = 0; i < span.Length; i++)
                        {
                            if ((startPos >= 0) && (startPos + i) < currentList.Count)
                                currentList.Insert(startPos + i, (KeywordLineStorage)newList.GetByIndex(span.DestIndex + i));
                            else
                                currentList.Add((KeywordLineStorage)newList.GetByIndex(span.DestIndex + i));
                        }
                        indexOffset += span.Length;
                        madeChanges = true;
                        break;
                    case DifferenceEngine.DiffResultSpanStatus.Replace:
                        // We need to replace the source file content with the destination file content.
                        for (int i = 0; i < span.Length; i++)
                        {
                            int sourceIndex = sourceIndexes[span.SourceIndex + i] + indexOffset;
                            // The same syntax object means the line has the same shape, so the
                            // existing line object is kept and updated in place. A different
                            // syntax swaps in the new line object and forces a rebuild.
                            if (currentList[sourceIndex].isSameTypeAs((KeywordLineStorage)newList.GetByIndex(span.DestIndex + i)))
                            {
                                currentList[sourceIndex].DoDeserialization((KeywordLineStorage)newList.GetByIndex(span.DestIndex + i), unitSystem);
                            }
                            else
                            {
                                currentList[sourceIndex] = (KeywordLineStorage)newList.GetByIndex(span.DestIndex + i);
                                madeChanges = true;
                            }
                        }
                        break;
                    case DifferenceEngine.DiffResultSpanStatus.NoChange:
                        // No need to do anything since both source and destination are same.
                        break;
                }
            }

            // Structural edits are written out as text and parsed again, so the content is rebuilt
            // from the parser's own result. A section header built from the syntax is put in front
            // so the parser places the keyword in its section, and the keyword is then picked out
            // by name under that header.
            if (madeChanges)
            {
                using (System.IO.MemoryStream sourceStream = new System.IO.MemoryStream())
                {
                    // UTF8Encoding(false) writes no byte order mark, so the text read back starts
                    // directly with the first line.
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(sourceStream, new UTF8Encoding(false)))
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(sourceStream))
                    {
                        // writeHeader starts true and is passed by reference through every line's
                        // SerializeToText, so all lines share one flag.
                        bool writeHeader = true;
                        foreach (KeywordLineStorage s in currentList)
                        {
                            s.SerializeToText(writer, true, ref writeHeader);
                        }
                        // The writer must be flushed before seeking; otherwise buffered text would
                        // still sit in the writer and the reader would miss it.
                        writer.Flush();
                        writer.BaseStream.Seek(0, System.IO.SeekOrigin.Begin); //render text to stream
                        var output = reader.ReadToEnd();

                        string dummyHeader = KeywordTokens.SectionStart + Syntax.GetSection().Section;
                        KeywordStorage actualStorage = KeywordParser.ParseKeywordContent(dummyHeader + "\n" + output, unitSystem).FindFirstKeywordStorage(Syntax.Name, dummyHeader);

                        // Clear and AddRange run inside one bulk operation on the content list; if
                        // the parse finds no matching keyword, the content is left empty.
                        using (Content.BeginBulkOperation())
                        {
                            Content.Clear();
                            if (actualStorage != null)
                            {
                                Content.AddRange(actualStorage.Content);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without structural edits the content list stays as it is, so a change
                // notification is forced to tell listeners that line values may have been updated
                // in place.
                Content.ForceChangeNotification(null);
            }
        }

        /// <summary>
        /// Returns the index in lines of the storageLine-th (zero-based) line that is not a
        /// directive, comment or whitespace line, or -1 when there are fewer such lines. For
        /// example, with types Comment, Keyword, WhiteSpace, Matched and storageLine 1, Keyword
        /// counts as 0 and Matched as 1, so 3 is returned.
        /// </summary>
        private static int GetLineIndexFromStorageLineIndex(int storageLine, List<KeywordLineStorage> lines)
        {
            int curStorageSyntaxIndex = -1;

            for (int i = 0; i < lines.Count(); ++i)
            {
                KeywordLineStorage line = lines[i];
                if (!(line.Type == SyntaxLineType.PreprocessorDirective || line.Type == SyntaxLineType.Comment ||
                    line.Type == SyntaxLineType.WhiteSpace))
                {
                    ++curStorageSyntaxIndex;
                }
                if (curStorageSyntaxIndex == storageLine)
                    return i;
            }
            return -1;
        }
        #endregion
    }
}
