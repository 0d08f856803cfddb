using BRANELOR.Cyrarex.Units;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
namespace BRANELOR.Cyrarex.Core

{
    /// <summary>Class that provides a level in the Keyword Storage Tree</summary>
    /// <seealso cref="KeywordStorageBase"/>
    public class KeywordStorageContainer: KeywordStorageBase, IStorageContainer<KeywordStorageBase>, IStorageContainer
    {
        private ObservableStorageCollection<KeywordStorageBase> _Content;

        /// <summary>KeywordStorageContainer Constructor</summary>
        /// <remarks>Default constructor, also used when duplicating KeywordStorage, KeywordOptionalStorage, and KeywordSectionStorage subclasses</remarks>
        public KeywordStorageContainer()
        {
            _unitSystem = UnitSystem.Base;

            _Content = new ObservableStorageCollection<KeywordStorageBase>(this);
        }

        public KeywordStorageContainer(KeywordSyntaxBase Syntax, UnitSystem UnitSystem): base(Syntax, UnitSystem)
        {
            _Content = new ObservableStorageCollection<KeywordStorageBase>(this);
        }

        #region Duplication
        internal override KeywordStorageBase FullContainerClone(bool ConvertToBase)
        {
            return StorageContainerDuplicate(this, ConvertToBase);
        }

        /// <summary>copies the current instance of a KeywordStorageContainer for use in a new instance of the CyrarexInputFile.</summary>
        /// <param name="Original">KeywordStorageContainer type to copy</param>
        /// <param name="ConvertToBase">set to true to convert units to base</param>
        /// <returns>A duplicated structure with the KeywordStorage hierarchy</returns>
        protected static T StorageContainerDuplicate<T>(T Original, bool ConvertToBase) where T : KeywordStorageContainer, new()
        {
            // Create the KeywordStorageContainer 
            T NewContainer = new T();
            // Syntax is shared by reference rather than copied; only the storage tree below it is
            // duplicated.
            NewContainer._unitSystem = ConvertToBase ? UnitSystem.Base : Original._unitSystem;
            NewContainer._content = Original._content;

            // Any exception raised while copying children is swallowed, so a partial copy is
            // returned with the children copied so far.
            try
            {
                // Iterate through all the KeywordStorage objects in the current KeywordStorageContainer
                foreach (KeywordStorageBase Child in Original.Content)
                {
                    NewContainer.Content.Add(Child.FullContainerClone(ConvertToBase));
                }
            }
            catch (Exception)
            {
            }

            // Return the duplicate of CurrentFeature.
            return NewContainer;
        }
        #endregion

        #region Duplicate Structure
        /// <summary>
        /// Deep copy of the current container and children up to max line - drop keywords and storage containers not
        /// holding keywords within range.
        /// </summary>
        internal override KeywordStorageBase StructureContainerClone(int lastLine, ref int currentLine)
        {
            return StorageContainerDuplicateStructure(this, lastLine, ref currentLine);
        }

        /// <summary>copies the structure of an instance of a KeywordStorageContainer up to a specified line.</summary>
        /// <param name="Original">KeywordStorageContainer type to copy</param>
        /// <param name="lastLine">line to copy up to</param>
        /// <param name="currentLine">number of lines added to container</param>
        /// <returns>A duplicated structure with the KeywordStorage hierarchy</returns>
        protected static T StorageContainerDuplicateStructure<T>(T Original, int lastLine, ref int currentLine) where T : KeywordStorageContainer, new()
        {
            // Create the KeywordStorageContainer 
            T NewContainer = new T();
            NewContainer._content = Original._content;

            try
            {
                // Iterate through all the KeywordStorage objects in the current KeywordStorageContainer
                foreach (KeywordStorageBase Child in Original.Content)
                {
                    // A lastLine of -1 means there is no limit. Because the bitwise & evaluates
                    // both sides, the line counter comparison is also evaluated in that case,
                    // though the result is unaffected.
                    if (lastLine != -1 & currentLine > lastLine)
                        return NewContainer;

                    NewContainer.Content.Add(Child.StructureContainerClone(lastLine, ref currentLine));
                }
            }
            catch (Exception)
            {
            }

            // Return the duplicate of CurrentFeature.
            return NewContainer;
        }
        #endregion

        internal void InsertAtBeginning(KeywordStorageBase newChild)
        {
            using (WaitToWriteLock())
            {
                Content.Insert(0, newChild);
            }
        }

        /// <summary>
        /// Returns a list of all the KeywordLineStorage objects contained in this KeywordStorageContainer.
        /// </summary>
        /// <returns>A list of KeywordLineStorage objects contained in this KeywordStorageContainer</returns>
        /// <remarks>This method not only collects the KeywordLineStorage objects contained by 
        /// a KeywordStorageContainer, but it also traverses the KeywordStorageContainer subcontainers.
        /// In other words, this method flattens the container structure, and returns the lines in a list.</remarks>
        public List<KeywordLineStorage> GetLineList()
        {
            List<KeywordLineStorage> Result = new List<KeywordLineStorage>();

            using (WaitToReadLock())
            {
                NextPossibleLines(Result, false);
            }

            return Result;
        }

        public List<KeywordLineStorage> GetMatchedLineList()
        {
            List<KeywordLineStorage> Result = new List<KeywordLineStorage>();

            using (WaitToReadLock())
            {
                NextPossibleLines(Result, true);
            }

            return Result;
        }

        /// <summary>
        /// Colects all the KeywordLine objects in this KeywordStorageContainer and in its subcontainers and adds them
        /// to a list of KeywordLine objects using a recursive algorithm.
        /// </summary>
        /// <param name="CurrentLineCollection">List to fill with all the lines contained by a KeywordStorageContainer</param>
        /// <param name="MatchedOnly"></param>
        /// <remarks>This method operates by calling itself recursively for each subcontainer encountered.</remarks>
        internal override void NextPossibleLines(List<KeywordLineStorage> CurrentLineCollection, bool MatchedOnly)
        {
            foreach (KeywordStorageBase Line in this.Content)
            {
                Line.NextPossibleLines(CurrentLineCollection, MatchedOnly);
            }
        }

        /// <summary>
        /// Returns the total number of KeywordLineStorage objects contained in this KeywordStorageContainer.
        /// </summary>
        /// <returns>The Number of lines in the container</returns>
        /// <remarks>This method not only counts the number of KeywordLineStorage objects contained by 
        /// a KeywordStorageContainer, but it also traverses the KeywordStorageContainer subcontainers.
        /// In other words, this method flattens the container structure, and returns the lines in a list.</remarks>
        public int GetLineCount()
        {
            int Result = 0;

            using (WaitToReadLock())
            {
                foreach (KeywordStorageBase Child in Content)
                {
                    // Nested containers are counted by their lines, while every other child counts
                    // as one line.
                    if (Child is KeywordStorageContainer)
                    {
                        Result += (Child as KeywordStorageContainer).GetLineCount();
                    }
                    else
                    {
                        ++Result;
                    }
                }
            }

            return Result;
        }

        public override KeywordStorageBase DepthFirstLeaf()
        {
            using (WaitToReadLock())
            {
                if (Content != null && Content.Count > 0)
                {
                    return Content[0].DepthFirstLeaf();
                }
            }
            return this;
        }

        public override KeywordStorageBase GetLastStorageTreeLeaf()
        {
            using (WaitToReadLock())
            {
                if (Content != null && Content.Count > 0)
                {
                    return Content[Content.Count - 1].GetLastStorageTreeLeaf();
                }
            }
            return this;
        }

        /// <summary>
        /// Test to see if the container is a single sub-level followed by a leaf.
        /// </summary>
        protected bool IsSimpleChain()
        {
            if (Content.Count != 1)
                return false;
            
            var child = Content[0] as KeywordStorageContainer;
            // Returns true when each level has exactly one child down to a child that is not a
            // container, and also when that final child is an empty container.
            return child == null || child.IsSimpleChain();
        }

        internal void NextPossibleLines(ref HashSet<GenWhatWhere> templateValues, ref bool AllRequiredPresent)
        {
            #region Check Parameters
            KeywordSyntaxBase Syntax = GetSyntax();
            if (Syntax == null)
                return;
            #endregion Check Parameters

            KeywordSyntaxBase nextSyntaxItem;

            KeywordStorageBase lastChild = null;
            var isOptional = (this is KeywordOptionalStorage);

            // if this is an optional container, then last child would be the resertvoir container.
            if (!isOptional && Content != null && Content.Count > 0)
            {
                lastChild = Content[Content.Count - 1];
            }

            if (lastChild != null && lastChild.GetSyntax() != null)
            { // There are already items in this container - continue from there...
                nextSyntaxItem = lastChild.GetSyntax();
            }
            else
            {// Start at beginning of syntax definition
                KeywordSyntaxBasePosition currentPosition = Syntax.GetHeadPosition();
                nextSyntaxItem = Syntax.GetNext(ref currentPosition);
            }

            // Assign variable if it's an an exclusive container
            var typeIsExclusive = isOptional ? ((KeywordOptionalSyntax)this._content).Type == KeywordOptionalSyntaxType.Exclusive : false;

            // Cache whether all required items are present...
            var allRequiredPresentResevoir = isOptional ? this.Content.Count == 0 : false;

            // Iterate through all the syntax that follow the last child in the content list (if any).
            while (nextSyntaxItem != null && !AllRequiredPresent)
            {
                bool ItemRequired;
                bool AlreadyInStorage;

                // This will determine whether to add the keyword to the container, and whether the container is finished...
                if (AllowedInContext(nextSyntaxItem, typeIsExclusive, out ItemRequired, out AlreadyInStorage))
                {
                    // The reservoir container controls whether to exit the loop
                    if (!isOptional)
                    {
                        AllRequiredPresent = AllRequiredPresent || ItemRequired;
                    }
                    else
                    {
                        allRequiredPresentResevoir &= ItemRequired;
                    }

                    KeywordLineSyntax nextSyntaxLine = nextSyntaxItem as KeywordLineSyntax;
                    if (nextSyntaxLine != null)
                    {
                        KeywordStorageContainer currentContainer = GenRoot() as KeywordStorageContainer;

                        GenWhatWhere genWhatWhere = new GenWhatWhere(nextSyntaxLine, currentContainer);

                        templateValues.Add(genWhatWhere);
                    }
                    else
                    {
                        var isRequired = nextSyntaxItem.IsRequired();

                        KeywordStorageContainer StorageContainer = nextSyntaxItem.CreateAppropriateStorage(_unitSystem
                        ) as KeywordStorageContainer;

                        HashSet<GenWhatWhere> localTemplateValues = new HashSet<GenWhatWhere>();

                        bool localAllRequiredPresent = false;

                        StorageContainer.NextPossibleLines(ref localTemplateValues, ref localAllRequiredPresent);
                        
                        // A nested section that is required and not yet stored passes its own
                        // completeness result up, because the missing entries are inside that
                        // section.
                        if (isRequired && !AlreadyInStorage)
                        {
                            if (!isOptional)
                            {
                                AllRequiredPresent = AllRequiredPresent || localAllRequiredPresent;
                            }
                            else
                            {
                                allRequiredPresentResevoir &= localAllRequiredPresent;
                            }
                        }

                        foreach (var genValue in localTemplateValues)
                        {
                            // Each template found in a nested section gets its own new generated
                            // root containing that template, so the templates stay independent of
                            // one another.
                            KeywordStorageContainer localGenSection = (KeywordStorageContainer)GenRoot();
                            localGenSection.Content.Add(((KeywordStorageContainer)genValue));

                            GenWhatWhere returnSection = new GenWhatWhere((KeywordLineSyntax)genValue, localGenSection);

                            templateValues.Add(returnSection);
                        }
                    }
                }

                if (Syntax != null)
                {
                    nextSyntaxItem = Syntax.ChildAfter(nextSyntaxItem);
                }

                if (nextSyntaxItem == null && isOptional)
                {
                    AllRequiredPresent = allRequiredPresentResevoir;
                }
            }
        }
        
        /// <summary>
        /// Counts lines as KeywordFileStorage.FindLineForStorage does (1-based, in document order)
        /// and returns the keyword (or the $section) holding the line numbered lineNumber, or null.
        /// </summary>
        internal KeywordStorage FindKeywordStorageForLine(int lineNumber, ref int currentLine)
        {
            return FindStorageForLine<KeywordStorage>(lineNumber, ref currentLine);
        }

        internal KeywordFileSectionStorage FindKeywordSectionStorageForLine(int lineNumber, ref int currentLine)
        {
            return FindStorageForLine<KeywordFileSectionStorage>(lineNumber, ref currentLine);
        }

        private T FindStorageForLine<T>(int lineNumber, ref int currentLine) where T : class, IStorageContainer
        {
            foreach (KeywordStorageBase child in Content)
            {
                if (child is KeywordLineStorage)
                {
                    if (++currentLine == lineNumber)
                    {
                        return this as T ?? GetAncestor<T>();
                    }
                }
                else if (child is KeywordStorageContainer)
                {
                    T found = ((KeywordStorageContainer)child).FindStorageForLine<T>(lineNumber, ref currentLine);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private readonly List<Issue> _requiredUnitIssues = new List<Issue>();

        internal List<Issue> GetRequiredUnitIssues()
        {
            return _requiredUnitIssues;
        }

        /// <summary>
        /// A new empty container of this container's syntax, the root that a generated template
        /// line is placed in.
        /// </summary>
        private KeywordStorageBase GenRoot()
        {
            return GetSyntax().CreateAppropriateStorage(_unitSystem);
        }

        /// <summary>
        /// Calls "AllowedInContext" from Syntax
        /// </summary>
        /// <remarks>Also determines if that is the minimum count, and if
        /// the entry exists in the storage, using baseline properties.</remarks>
        protected bool AllowedInContext(KeywordSyntaxBase nextSyntaxItem, bool treatAsExclusive, out bool ItemRequired, out bool AlreadyInStorage)
        {
            #region Initialize
            ItemRequired = false;
            AlreadyInStorage = false;
            #endregion

            if (_content != null && !nextSyntaxItem.IsParentOf(_content))
                return false;

            int countInStorage = 0;
            
            foreach (KeywordStorageBase storageItem in Content)
            {
                if (storageItem.HasSyntax(nextSyntaxItem))
                {
                    countInStorage = countInStorage + 1;
                }
                else
                {
                    // In an exclusive optional container, any stored item with a different syntax
                    // blocks this item.
                    if (treatAsExclusive)
                        return false;
                }
            }

            // The count is checked as one above the current count because the question is whether
            // one more occurrence would still be within the maximum.
            if ((!nextSyntaxItem.CheckAgainstMaximum(countInStorage + 1)))
                return false;  //already fulfilled

            AlreadyInStorage = countInStorage > 0;
            ItemRequired = nextSyntaxItem.IsRequired() && !AlreadyInStorage;

            return true;		
        }

        /// <summary>
        /// Overrides default GetHashCode which is the reference; gets the hashcode of the contained classes and improves performance
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            using (WaitToReadLock())
            {
                int hashCode = OnGetHashCode();
                // The child hashes are combined with XOR, so the order of the children does not
                // change the result, and two identical children cancel each other out.
                Content.ForEach(e => hashCode ^= e.GetHashCode());
                return hashCode;
            }

        }

        /// <summary>
        /// Allows derived to override and add own hash codes in addition to the children
        /// </summary>
        /// <returns></returns>
        protected virtual int OnGetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the hash code of all the values to store - no maximum
        /// </summary>
        /// <returns></returns>
        public sealed override int GetValueHashCode()
        {
            using (WaitToReadLock())
            {
                // The value hash starts at 0 and leaves out this container's own hash, so
                // containers with different syntax but equal values produce the same value hash.
                int hashCode = 0;
                Content.ForEach(e => { hashCode ^= e.GetValueHashCode(); });
                return hashCode;
            }
        }

        /// <summary>
        /// Copies the structure of an instance of a KeywordStorageContainer to the current object.
        /// </summary>
        /// <param name="currentStructureToCopy">KeywordStorageContainer type to copy to current object</param>
        /// <param name="overwriteFeatureUnitSystem"></param>
        internal override void DoDeserialization(KeywordStorageBase currentStructureToCopy, UnitSystem overwriteFeatureUnitSystem)
        {
            // The argument must be a KeywordStorageContainer; any other type leaves container null
            // and the first use of it throws.
            KeywordStorageContainer container = currentStructureToCopy as KeywordStorageContainer;

            var localThisCount = Content.Count;
            var currentCount = container.Content.Count;
            int localThisIndex = 0;
            int currentIndex = 0;

            int ignoreMatchedNewLines = 0;

            while (localThisIndex < localThisCount && currentIndex < currentCount)
            {
                KeywordStorageBase thisChild = Content[localThisIndex];
                KeywordStorageBase currentChild = container.Content[currentIndex];
                KeywordStorageContainer localContainer = thisChild as KeywordStorageContainer;
                KeywordStorageContainer currentContainer = currentChild as KeywordStorageContainer;
                KeywordLineStorage localLine = thisChild as KeywordLineStorage;
                KeywordLineStorage currentLine = currentChild as KeywordLineStorage;

                if (localLine != null && localLine.Type == SyntaxLineType.Keyword &&
                    currentLine != null && currentLine.Type == SyntaxLineType.Keyword)
                {// Both are matched - continue
                    ++localThisIndex;
                    ++currentIndex;
                }
                else if (localLine != null && localLine.Type != SyntaxLineType.Matched)
                {// IF the line is not keyword - need to increment the local only.
                    ++localThisIndex;
                    ++ignoreMatchedNewLines;
                }
                else if (localContainer != null && currentContainer != null && localContainer.isSameTypeAs(currentContainer))
                {// Drill Down...
                    localContainer.DoDeserialization(currentContainer, overwriteFeatureUnitSystem);
                    ++localThisIndex;
                    ++currentIndex;
                }
                else if (localLine != null && currentLine != null && localLine.isSameTypeAs(currentLine))
                {// Update Values...
                    localLine.DoDeserialization(currentLine, overwriteFeatureUnitSystem);
                    ++localThisIndex;
                    ++currentIndex;
                }
                else
                {// Not the same - replace with new object.
                    // On the first mismatch everything from this position onward is discarded and
                    // the rest of the incoming children are appended as the same objects, not
                    // copies, so both trees then share those children.
                    Content.RemoveRange(localThisIndex);

                    for (int cpyAdd = currentIndex; cpyAdd < currentCount; ++cpyAdd)
                    {
                        Content.Add(container.Content[cpyAdd]);
                    }

                    return;
                }
            }

            if (localThisCount - ignoreMatchedNewLines > currentCount)
            {// Delete the last items..
                // Only matched lines and containers are removed from the tail; other local lines
                // are kept in place, so the loop runs backwards to keep the remaining indexes
                // valid as items are removed.
                for (int removeAt = localThisCount - 1; removeAt >= currentCount + ignoreMatchedNewLines; --removeAt)
                {
                    var lineToRemove = Content[removeAt] as KeywordLineStorage;

                    if (lineToRemove == null || lineToRemove.Type == SyntaxLineType.Matched)
                    {
                        Content.RemoveAt(removeAt);
                    }
                }
            }

            if (currentCount > localThisCount - ignoreMatchedNewLines)
            {// Add more value...
                // Appending starts at the incoming index equal to the number of local items that
                // were paired. With 4 local items, 1 skipped and 5 incoming, items 3 and 4 are
                // added.
                for (int cpyAdd = localThisCount - ignoreMatchedNewLines; cpyAdd < currentCount; ++cpyAdd)
                {
                    Content.Add(container.Content[cpyAdd]);
                }
            }

            // Ensure the notification is fired
            Content.ForceChangeNotification();
        }

        /// <summary>
        /// Method that handles copy the contents of one storage container's storage item tree to the calling container's storage
        /// item tree.
        /// </summary>
        /// <param name="storageContainerFeature">foreign storage container</param>
        /// <returns>a tuple with containing the containers and keyword in item this storage that contains the file name wildcard
        /// or null if no wildcard.</returns>
        internal Tuple<KeywordStorageContainer, KeywordStorageBase> MatchStructureFrom(KeywordStorageContainer storageContainerFeature)
        {
            // When the syntaxes differ, the search walks up from the last leaf of this tree to the
            // nearest ancestor container that has the same syntax as the incoming container, so
            // new content attaches after the most recent entry.
            if (_content != storageContainerFeature._content)
            {
                var LastLeaf = GetLastStorageTreeLeaf();
                KeywordStorageContainer LeafContainer = LastLeaf as KeywordStorageContainer;

                if (LastLeaf == null)
                    return null;

                if (LeafContainer == null)
                {
                    LeafContainer = LastLeaf.GetParent<KeywordStorageContainer>();
                }

                while (LeafContainer != null)
                {
                    if (LeafContainer.GetSyntax() ==
                            storageContainerFeature.GetSyntax())
                    {
                        return LeafContainer.MatchStructureFromHelper(storageContainerFeature);
                    }
                    LeafContainer = LeafContainer.GetParent<KeywordStorageContainer>();
                }
                return null;
            }

            return MatchStructureFromHelper(storageContainerFeature);

        }

        Tuple<KeywordStorageContainer, KeywordStorageBase> MatchStructureFromHelper(KeywordStorageContainer storageContainerFeature)
        {
            if (_content != storageContainerFeature._content)
            {
                return null;
            }

            var lastIndexStorageContainer = Content.Count;
            var lastIndexCopyStorageContainer = storageContainerFeature.Content.Count;

            // With equal child counts, every child must have the same syntax position by position;
            // the walk then descends into the last pair of containers and never into earlier ones.
            if (lastIndexStorageContainer == lastIndexCopyStorageContainer)
            {// try for add to child storage containers.
                KeywordStorageContainer ChildStorageContainerContent = null;
                KeywordStorageContainer ChildStorageContainerCopyStorageContainer = null;

                var currentIndex = 0;
                while (currentIndex < lastIndexStorageContainer)
                {
                    if (Content[currentIndex].GetSyntax() != storageContainerFeature.Content[currentIndex].GetSyntax())
                    {// not same structure - move along...
                        return null;
                    }

                    KeywordStorageContainer localStorageContainerContent =
                            Content[currentIndex] as KeywordStorageContainer;
                    KeywordStorageContainer localStorageContainerCopyStorageContainer =
                            storageContainerFeature.Content[currentIndex] as KeywordStorageContainer;

                    if (localStorageContainerContent != null && localStorageContainerCopyStorageContainer != null)
                    {
                        ChildStorageContainerContent = localStorageContainerContent;
                        ChildStorageContainerCopyStorageContainer = localStorageContainerCopyStorageContainer;
                    }
                    ++currentIndex;
                }

                if (ChildStorageContainerContent == null || ChildStorageContainerCopyStorageContainer == null)
                {// is only lines...
                    return null;
                }

                // try to match to the child nodes.
                return ChildStorageContainerContent.MatchStructureFromHelper(
                    ChildStorageContainerCopyStorageContainer);
            }
            else if (lastIndexCopyStorageContainer == lastIndexStorageContainer + 1)
            {// match...
                Content.Add(storageContainerFeature.Content[lastIndexCopyStorageContainer - 1]);
                 return new Tuple<KeywordStorageContainer, KeywordStorageBase>(this, 
                    storageContainerFeature.Content[lastIndexCopyStorageContainer - 1]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Joins containers that follow each other that are indentical
        /// </summary>
        internal override void JoinDuplicatedNamedFiles()
        {
            // Siblings are merged before recursing, so the children that are visited are the ones
            // that remain after merging.
            JoinDuplicatedNamedFilesHelp();
            foreach (KeywordStorageBase storage in Content)
            {
                storage.JoinDuplicatedNamedFiles();
            }
        }

        private void JoinDuplicatedNamedFilesHelp()
        {
            // After a merge the index steps back, so the merged item is compared again with its
            // new neighbour. A run of three identical sections therefore collapses into one.
            for (int containerIndex = 0; containerIndex < Content.Count - 1; containerIndex++)
            {
                if (JoinHelper(Content[containerIndex], Content[containerIndex + 1]))
                {
                    Content.RemoveAt(containerIndex + 1);
                    --containerIndex;
                }
            }
        }

        private bool JoinHelper(KeywordStorageBase first, KeywordStorageBase second)
        {
            KeywordStorageContainer firstContainer = first as KeywordStorageContainer;
            if (firstContainer == null)
            {
                return false;
            }

            KeywordStorageContainer secondContainer = second as KeywordStorageContainer;
            if (secondContainer == null)
            {
                return false;
            }

            if (firstContainer._content != secondContainer._content)
            {
                return false;
            }
            
            KeywordSectionStorage firstSection = firstContainer as KeywordSectionStorage;
            if (firstSection != null)
            {
                KeywordSectionStorage secondSection = secondContainer as KeywordSectionStorage;
                if (secondSection != null && KeywordSectionStorage.IsCombinable(firstSection , secondSection))
                {
                    KeywordSectionStorage.Combine(firstSection, secondSection);
                    return true;
                }
            }
            
            // Containers that are not sections and have the same syntax are joined only when each
            // holds a single child and those children can be joined in turn. This means
            // single-child chains are compared level by level down to a section.
            return firstContainer.Content != null && firstContainer.Content.Count == 1 &&
                secondContainer.Content != null && secondContainer.Content.Count == 1 &&
                JoinHelper(firstContainer.Content[0], secondContainer.Content[0]);
        }

        /// <summary>
        /// Determines whether the Content contains the entry
        /// </summary>
        /// <param name="Entry">name of the entry ignoring case</param>
        /// <returns>true if the entry is in the storage</returns>
        public override bool ContainsEntry(string Entry)
        {
            return ContainsEntry(Entry, null);
        }

        /// <summary>
        /// Determines whether the Content contains the entry
        /// </summary>
        /// <param name="Entry">name of the entry ignoring case</param>
        /// <returns>true if the entry is in the storage</returns>
        public override bool ContainsNonBlankEntry(string Entry)
        {
            List<KeywordLineStorage> Result = new List<KeywordLineStorage>();

            using (WaitToReadLock())
            {
                // Only matched lines are searched, in flattened tree order, and the first line
                // that reports the entry decides the result.
                NextPossibleLines(Result, true);
            }

            foreach (var line in Result)
            {
                if (line.ContainsNonBlankEntry(Entry))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the Content contains the entry
        /// </summary>
        /// <param name="Entry">name of the entry ignoring case</param>
        /// <returns>true if the entry is in the storage</returns>
        public override bool ContainsEntry(string Entry, string Value)
        {
            List<KeywordLineStorage> Result = new List<KeywordLineStorage>();

            using (WaitToReadLock())
            {
                NextPossibleLines(Result, true);
            }

            foreach (var line in Result)
            {
                if (line.ContainsEntry(Entry, Value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the entry from the container
        /// </summary>
        /// <param name="Entry">name of the entry ignoring case</param>
        /// <returns>The Entry or if not found null</returns>
        internal override KeywordEntryStorage GetEntry(string Entry)
        {
            List<KeywordLineStorage> KeywordLines = new List<KeywordLineStorage>();

            using (WaitToReadLock())
            {
                NextPossibleLines(KeywordLines, true);
            }

            foreach (KeywordLineStorage line in KeywordLines)
            {
                // The first matching entry in depth-first line order is returned.
                var retVal = line.GetEntry(Entry);
                if (retVal != null)
                {
                    return retVal;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets/Sets the collection of KeywordStorageBase objects.  Returns a ObservableCollection of these objects
        /// </summary>
        [XmlElement("KeywordSectionStorage", typeof(KeywordSectionStorage))]
        [XmlElement("KeywordLineStorage", typeof(KeywordLineStorage))]
        [XmlElement("KeywordOptionalStorage", typeof(KeywordOptionalStorage))]
        [XmlElement("KeywordStorage", typeof(KeywordStorage))]
        public ObservableStorageCollection<KeywordStorageBase> Content
        {
            get
            {
                return _Content;
            }
            set
            {
                // Assigning Content does not replace the collection object; it clears it and
                // refills it under the write lock, so the collection created in the constructor
                // stays linked to this container.
                SetContent(value);
            }
        }
        
        /// <summary>
        /// To provide compatibility with the XMLconvert until removed....
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                return Content == null || Content.Count == 0;
            }
        }

        /// <summary>
        /// Sets the Content contents and performs all necessary linking
        /// </summary>
        public void SetContent(IEnumerable<KeywordStorageBase> newContent)
        {
            using (WaitToWriteLock())
            {
                Content.Clear();
                if (newContent != null)
                {
                    Content.AddRange(newContent);
                }
            }
        }

        /// <summary>
        /// Refresh links
        /// </summary>
        protected override void OnTopContainerChanged()
        {
            Content.ForEach((e) => e.UpdateTopContainer());
        }

        #region IStorageContainer Members
        /// <summary>
        /// Check inputdata
        /// </summary>
        /// <param name="AllIssues">List to store result</param>
        /// <param name="InputFileName">Name of inputfile</param>
        /// <returns>False if Keywordstorage is not valid</returns>
        internal override bool ValidateSyntax(List<Issue> AllIssues, string InputFileName)
        {
            #region Clear all the old issues
            SyntaxIssues.Clear();
            #endregion Clear all the old issues

            bool retVal = true;
            using (WaitToReadLock())
            {
                foreach (KeywordStorageBase child in Content)
                {
                    if (!child.ValidateSyntax(AllIssues, InputFileName))
                    {
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check units
        /// </summary>
        /// <param name="AllIssues">List to store result</param>
        /// <returns>False if something is wrong with units</returns>
        internal override bool CheckRequiredUnitsWithoutLock(List<Issue> AllIssues)
        {
            GetRequiredUnitIssues().Clear();
            bool retval = true;
            using (WaitToReadLock())
            {
                foreach (KeywordStorageBase child in Content)
                {
                    if (!child.CheckRequiredUnitsWithoutLock(AllIssues))
                    {
                        retval = false;
                    }
                }
            }

            return retval;
        }
        #endregion IStorageContainer Members

        /// <summary>
        /// Serializes the contents of the KeywordStorageContainer to Text format.  
        /// </summary>
        /// <param name="TXTStorageStream">The stream object</param>
        /// <remarks>Subclasses such as KeywordStorage and KeywordSectionStorage, along with Input File Storage,
        /// provide methods of serializing to text.</remarks>   
        public override void SerializeToText(StreamWriter TXTStorageStream, bool includeExternalContent, ref bool isNewStream)
        {
            if (TXTStorageStream != null)
            {
                using (WaitToReadLock())
                {
                    // Null children are skipped, and every other child must implement
                    // IKeywordSerializable or the cast throws.
                    foreach (var content in Content.Where(e=> e != null) )
                    {
                        ((IKeywordSerializable)content).SerializeToText(TXTStorageStream, includeExternalContent, ref isNewStream);
                    }
                }
            }
        }

        internal KeywordStorage RecursivelyFindStorage(int lastLine, ref int currentLine)
        {
            return RecursivelyFindStorage<KeywordStorage>(lastLine, ref currentLine);
        }

        internal KeywordFileSectionStorage RecursivelyFindSectionStorage(int lastLine, ref int currentLine)
        {
            return RecursivelyFindStorage<KeywordFileSectionStorage>(lastLine, ref currentLine);
        }

        /// <summary>
        /// Finds the containing keyword storage by searching line by line until objects type is found.  If the target type is not found then 
        /// the lowest child class that matches is returned; if there are no matches then null is returned.
        /// </summary>
        /// <typeparam name="T">matching type that must be a child of KeywordStorageContainer</typeparam>
        /// <param name="lastLine">line to stop searching</param>
        /// <param name="currentLine">count of the number of keyword lines</param>
        /// <returns>the found storage or null if not found</returns>
        internal T RecursivelyFindStorage<T>(int lastLine, ref int currentLine) where T : KeywordStorageContainer
        {
            // This container is the fallback result when no deeper match of the requested type is
            // found before lastLine is reached.
            T ClosestParent = this as T;

            foreach (KeywordStorageBase Child in this.Content)
            {
                if (Child is T)
                {
                    ClosestParent = Child as T;
                }
                else if (Child is KeywordLineStorage)
                {
                    // Only lines that are direct children increase the counter here; lines inside
                    // nested containers are counted by the recursive call below.
                    ++currentLine;
                }

                if (Child is KeywordStorageContainer)
                {
                    T returnVal = ((Child as KeywordStorageContainer).RecursivelyFindStorage<T>(lastLine, ref currentLine));

                    if (returnVal != null)
                    {
                        return returnVal;
                    }
                }

                // The search stops as soon as the line counter reaches lastLine and returns the
                // nearest match seen at this level.
                if (currentLine >= lastLine)
                {
                    return ClosestParent;
                }
            }

            // Null tells the caller that lastLine was not reached inside this subtree, so the
            // caller carries on with its next child.
            return null;
        }
    }
}
