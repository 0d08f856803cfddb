using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System;

using BRANELOR.Cyrarex.Util.IO;
using BRANELOR.Cyrarex.Units;

using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Represents one input file line (or 'keyword line').
    /// TopContainer references the KeywordLineContainerBase instance that contains this line.
    /// ParentContainer references the KeywordEntryStorage instance that contains this line.
    /// </summary>
    [Serializable, XmlRoot(Namespace = "", IsNullable=false), XmlType(AnonymousType = true)]
    public class KeywordLineStorage : KeywordStorageBase, IStorageContainer<KeywordEntryStorage>, IComparable
    {
        #region Public/Protected Methods
        /// <summary>
        /// Used by deserialization processes.
        /// </summary>
        public KeywordLineStorage():
            this(false, default(UnitSystem))
        {
        }
        /// <summary>
        /// Used to create keyword line placeholders when a collection is insufficiently long to
        /// represent the target line content.
        /// </summary>
        /// <param name="placeHolderLineOnly">When true, no definition lock and definition content are created.</param>
        /// <param name="unitSystem">Unit system for the line.</param>
        public KeywordLineStorage(bool placeHolderLineOnly, UnitSystem unitSystem)
        {
            _unitSystem = unitSystem;
            IsValid = true;
            RequiredEntriesBlank = false;
            _content = new ObservableStorageCollection<KeywordEntryStorage>(this);

            if( !placeHolderLineOnly )
            {
                _definedValuesByType = new Dictionary<string,List<string>>();
                _definitionsAccessLock = new OneManyResourceLock();
            }

            IsExternal = false;
        }
        /// <summary>
        /// Initializes an instance of this class with only syntax information and marks line not empty.
        /// <para>This constructor sets the UnitSystem internal variable.</para>
        /// </summary>
        /// <param name="LineSyn">Content definition for the keyword line.</param>
        public KeywordLineStorage(KeywordLineSyntax LineSyn, UnitSystem unitSystem, bool isExternal = false):
            base(LineSyn, unitSystem)
        {
            IsValid = true;
            RequiredEntriesBlank = false;
            _definedValuesByType = new Dictionary<string, List<string>>();
            _definitionsAccessLock = new OneManyResourceLock();
            _content = new ObservableStorageCollection<KeywordEntryStorage>(this);

            IsExternal = isExternal;

            //We add placeholder lines for mandatory lines to simplify DeepCopy function.
            AddPlaceholderLinesIfNecessary();

            EstablishDefinitionLock();
        }
        /// <summary>
        /// Initializes an instance of this class with syntax information and an original line of text.
        /// <para>This constructor sets the UnitSystem internal variable.</para>
        /// </summary>
        /// <param name="LineAndSource">Original line of text and whether it comes from an external file.</param>
        /// <param name="LineSyn">Content definition for the keyword line.</param>
        public KeywordLineStorage(Tuple<string, bool> LineAndSource, KeywordLineSyntax LineSyn, UnitSystem unitSystem):
            this(LineSyn, unitSystem, LineAndSource.Item2)
        {
            OriginalLine        = LineAndSource.Item1;
            Type                = SyntaxLineType.Matched;
        }
        /// <summary>
        /// Initializes an instance of this class with only an original line of text.
        /// <para>This constructor sets the UnitSystem internal variable.</para>
        /// </summary>
        /// <param name="LineAndSource">Original line of text and whether it comes from an external file.</param>
        /// <param name="ThisLineType">Type of the line.</param>
        public KeywordLineStorage(Tuple<string, bool> LineAndSource, SyntaxLineType ThisLineType, UnitSystem unitSystem):
            base(null, unitSystem)
        {
            IsValid = true;
            RequiredEntriesBlank = false;
            _definedValuesByType = new Dictionary<string, List<string>>();
            _definitionsAccessLock = new OneManyResourceLock();
            _content = new ObservableStorageCollection<KeywordEntryStorage>(this);

            OriginalLine = LineAndSource.Item1;
            IsExternal = LineAndSource.Item2;
            Type = ThisLineType;
        }
        internal override KeywordStorageBase FullContainerClone(bool forNonTemporaryUse)
        {
            // Copies meant to persist get the default unit system. Temporary copies keep this
            // line's unit system.
            UnitSystem useTarget = (forNonTemporaryUse ? default(UnitSystem) : _unitSystem);

            KeywordLineStorage newLineStorage = new KeywordLineStorage(new Tuple<string,bool>(OriginalLine, IsExternal), Type, useTarget)
            {
                LineSyntax = LineSyntax,
                IsValid = IsValid,
                RequiredEntriesBlank = RequiredEntriesBlank
            };

            //Deep copy all content within the line.
            foreach (KeywordEntryStorage l in Content)
            {
                // Each entry is copied with the new line as its parent, so the copy shares no
                // entry objects with the original.
                newLineStorage.Content.Add(new KeywordEntryStorage(l, newLineStorage, forNonTemporaryUse));
            }

            return newLineStorage;
        }
        internal override KeywordStorageBase StructureContainerClone(int LineNumber, ref int count)
        {
            // The empty copy is a placeholder: it carries the syntax but no lock, no definitions
            // and no content.
            KeywordLineStorage newLineStorage = new KeywordLineStorage(true, _unitSystem)
            {
                LineSyntax = LineSyntax
            };
            // The counter counts every line produced by an empty copy, so the caller can total
            // placeholder lines.
            count++;

            return newLineStorage;
        }
        internal override void NextPossibleLines(List<KeywordLineStorage> List, bool ExcludeExternalContent)
        {
            //Do not add lines with with non-matching syntax or lines that should otherwise be excluded.
            if (ExcludeExternalContent && Type != SyntaxLineType.Matched)
            {
                return;
            }

            List.Add(this);
        }
        public override KeywordStorageBase DepthFirstLeaf()
        {
            return this;
        }
        public override KeywordStorageBase GetLastStorageTreeLeaf()
        {
            return this;
        }
        public bool GetEntryValue(string ItemName, out string ItemValue, out bool ItemValid)
        {
            ItemValid = false;
            ItemValue = string.Empty;

            using (WaitToReadLock())
            {
                foreach (KeywordEntryStorage l in Content)
                {
                    if (l.EntrySyntax.Name == ItemName)
                    {
                        ItemValue = l.Value;
                        ItemValid = l.IsValid;

                        return true;
                    }
                }
            }

            return false;
        }
        public bool GetEntryValue(string ItemName, out string ItemValue)
        {
            bool ItemValid;

            return GetEntryValue(ItemName, out ItemValue, out ItemValid);
        }
        public bool GetEntryEvaluatedValue(string ItemName, out string ItemValue, out bool ItemValid)
        {
            ItemValid = false;
            ItemValue = string.Empty;

            using( WaitToReadLock() )
            {
                foreach (KeywordEntryStorage l in Content)
                {
                    if (l.EntrySyntax.Name == ItemName)
                    {
                        ItemValue = l.EvaluatedValue;
                        ItemValid = l.IsValid;

                        return true;
                    }
                }
            }

            return false;
        }
        public bool GetEntryEvaluatedValue(string ItemName, out string ItemValue)
        {
            bool ItemValid;

            return GetEntryEvaluatedValue(ItemName, out ItemValue, out ItemValid);
        }
        public bool GetEntryEvaluatedValue(string ItemName, out int ItemValue)
        {
            bool ItemValid;

            return GetEntryEvaluatedValue(ItemName, out ItemValue, out ItemValid);
        }
        public bool GetEntryEvaluatedValue(string ItemName, out int ItemValue, out bool ItemValid)
        {
            ItemValid   = false;
            ItemValue   = 0;

            using( WaitToReadLock() )
            {
                foreach (KeywordEntryStorage l in Content)
                {
                    if (l.EntrySyntax.Name == ItemName)
                    {
                        // Only the first entry with the name is examined. If it has no integer
                        // value the call returns false, even when a later entry of the same name
                        // has one.
                        if(l.EvaluatedValueAsInt != null && l.EvaluatedValueAsInt.HasValue)
                        {
                            ItemValue = l.EvaluatedValueAsInt.Value;
                            ItemValid = l.IsValid;
                            return true;
                        }

                        return false;
                    }
                }
            }

            return false;
        }
        public bool GetEntryEvaluatedValue(string ItemName, out float ItemValue)
        {
            bool ItemValid;

            return GetEntryEvaluatedValue(ItemName, out ItemValue, out ItemValid);
        }
        public bool GetEntryEvaluatedValue(string ItemName, out float ItemValue, out bool ItemValid)
        {
            ItemValid   = false;
            ItemValue   = 0.0f;

            using( WaitToReadLock() )
            {
                foreach (KeywordEntryStorage l in Content)
                {
                    if (l.EntrySyntax.Name == ItemName)
                    {
                        // This follows the same rule as the integer form: the first matching entry
                        // decides the result.
                        if(l.EvaluatedValueAsFloat != null && l.EvaluatedValueAsFloat.HasValue)
                        {
                            ItemValue = (float)l.EvaluatedValueAsFloat.Value;
                            ItemValid = l.IsValid;
                            return true;
                        }

                        return false;
                    }
                }
            }

            return false;
        }
        public bool GetEntryEvaluatedValue(string ItemName, out double ItemValue)
        {
            bool ItemValid;

            return GetEntryEvaluatedValue(ItemName, out ItemValue, out ItemValid);
        }
        public bool GetEntryEvaluatedValue(string ItemName, out double ItemValue, out bool ItemValid)
        {
            float tempValue;
            // The double overload reads through the float path, so the result carries float
            // precision.
            bool returnValue = GetEntryEvaluatedValue(ItemName, out tempValue, out ItemValid);

            ItemValue = tempValue;

            return returnValue;
        }
        public List<Tuple<string, bool>> GetAllEntryEvaluatedValue(string ItemName)
        {
            List<Tuple<string, bool>> DueList = new List<Tuple<string, bool>>();

            using( WaitToReadLock() )
            {
                // In a list definition the values come from the list reference in the first two
                // entries, and ItemName is not consulted. Every item takes the validity of the
                // first entry.
                if (CheckListDefinition()) //See if the line contains a definition with this entry name.
                {
                    //Resolve the list reference and content reference then get some more items.
                    foreach (var l in KeywordFileStorage.ResolveListParameter(Content[0].Value, Content[1].Value))
                    {
                        DueList.Add(new Tuple<string, bool>(l.Item1, Content[0].IsValid));
                    }
                }
                else
                {
                    foreach (KeywordEntryStorage l in Content.Where(e => e.EntrySyntax.Name == ItemName))
                    {
                        DueList.Add(new Tuple<string, bool>(l.EvaluatedValue, l.IsValid));
                    }
                }
            }

            return DueList;
        }
        internal bool SetEntryValue(string ItemName, string ItemValue)
        {
            KeywordEntryStorage EntryStorage = FindEntryStorage(ItemName);
            if (EntryStorage != null)
            {
                if (!EntryStorage.EntrySyntax.TagOnly)
                {
                    EntryStorage.Value = ItemValue;
                }
                if (EntryStorage.EntrySyntax.Tag != null)
                {
                    EntryStorage.IsTagPresent = true;
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the DefinitionScopes associated with this definition type.
        /// Throws an exception if this line doesn't have such a definition type associated with it.
        /// </summary>
        internal DefinitionScopes GetDefinitionScopeByType(string DefinitionType)
        {
            //Basically can't be valid if no locks are available.
            if (_definitionsAccessLock == null || _definedValuesByType == null)
            {
                throw new InvalidOperationException("This operation can't be made on line storage that doesn't have a definition lock and content.");
            }

            using( _definitionsAccessLock.WaitToRead() )
            {
                // _definitionScopesByType is null when the syntax has no value definitions. The
                // lock and dictionary checks above do not cover that case.
                if( _definitionScopesByType.ContainsKey(DefinitionType) )
                {
                    return _definitionScopesByType[DefinitionType];
                }
            }

            throw new ArgumentOutOfRangeException("Definition type is not defined on this line.");
        }
        public List<string> GetDefinedValuesForType(string definitionType)
        {
            //Basically can't be valid if no locks are available.
            if (_definitionsAccessLock == null || _definedValuesByType == null)
            {
                throw new InvalidOperationException("This operation can't be made on line storage that doesn't have a definition lock and content.");
            }

            using( _definitionsAccessLock.WaitToRead() )
            {
                if (_definedValuesByType.ContainsKey(definitionType))
                {
                    // A copy is returned, so callers can enumerate it after the read lock is
                    // released.
                    return _definedValuesByType[definitionType].ToList();
                }
            }

            throw new ArgumentOutOfRangeException("Definition type is not defined on this line.");
        }
        internal void ParseDefinitions()
        {
            if (_definitionsAccessLock == null || _definedValuesByType == null)
                throw new InvalidOperationException("This operation can't be made on line storage that doesn't have a definition lock and content.");

            // The lists are emptied rather than removed, so every definition type keeps its key.
            ClearCurrentDefinitions();

            //Recreate definitions from the keyword definitions.
            if (LineSyntax != null && LineSyntax.KeywordValueDefinition != null)
            {
                // ClearCurrentDefinitions takes and releases its own write lock before this one,
                // so a reader can briefly see empty lists.
                using( _definitionsAccessLock.WaitToWrite() )
                {
                    foreach (KeywordValueDefinition keywordDef in LineSyntax.KeywordValueDefinition)
                    {
                        string defType = keywordDef.Type;
                        string defDirect = keywordDef.Direct;
                        string defGenStart = keywordDef.GenStart;
                        string defGenCount = keywordDef.GenCount;
                        string defGenEnd = keywordDef.GenEnd;
                        string defGenIncr = keywordDef.GenIncr;
                        string defSuffix = keywordDef.Suffix;

                        //Direct definitions map 1:1 with the content of an entry.
                        if (!string.IsNullOrEmpty(defDirect))
                        {
                            // Direct definitions add one value per entry value, or per resolved
                            // list item when the line is a list definition. The suffix, if any, is
                            // appended to each value.
                            foreach (var cont in GetAllEntryEvaluatedValue(defDirect))
                            {
                                if (defSuffix != null)
                                {
                                    // The key exists because EstablishDefinitionLock creates a
                                    // list for every definition type of the current syntax.
                                    _definedValuesByType[defType].Add(cont.Item1 + defSuffix);
                                }
                                else
                                {
                                    _definedValuesByType[defType].Add(cont.Item1);
                                }
                            }

                            continue;
                        }

                        //Generated definitions map a left-closed range of numbers to each definition while continuing the
                        //content of a reference value.

                        //First we check for left closed range [start, end).

                        int defStart;
                        // A generated range needs a start entry that evaluates to an integer.
                        // Without one, this definition adds nothing.
                        if (!string.IsNullOrEmpty(defGenStart) && GetEntryEvaluatedValue(defGenStart, out defStart))
                        {
                            int defIncr;
                            // When the increment entry is missing or not an integer, the step
                            // defaults to 1.
                            if (!GetEntryEvaluatedValue(defGenIncr, out defIncr)) { defIncr = 1; }

                            //This switch allows us to support all of the generated way this may have occured.
                            //If we don't get a defEnd parameter, we go looking for defCount. If we don't get a defCount or defEnd parameter, we move on.
                            if (!string.IsNullOrEmpty(defGenEnd))
                            {
                                int defEnd;
                                if (GetEntryEvaluatedValue(defGenEnd, out defEnd))
                                {
                                    _definedValuesByType[defType].AddRange(DefinedItemsCollection.GeneratedIndexSeries(defStart, defEnd, defIncr));
                                }
                            }
                            else if (!string.IsNullOrEmpty(defGenCount))
                            {
                                int defCount;
                                if (GetEntryEvaluatedValue(defGenCount, out defCount))
                                {
                                    // The trailing true makes the second argument a count instead
                                    // of an end.
                                    _definedValuesByType[defType].AddRange(DefinedItemsCollection.GeneratedIndexSeries(defStart, defCount, defIncr, true));
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Searches through the hashcode for this class' underlying set of storage and delegates the call to those objects.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;

            using( WaitToReadLock() )
            {
                //The way we hash per-item and use XOR allows us to ensure that any re-ordering of/cycling contents of these lines will
                //not affect hash code value. This is important if we want to one day enable replicate/append actions again.
                Content.ForEach(e => hashCode ^= e.GetHashCode());
            }

            return hashCode;
        }
        internal override void DoDeserialization(KeywordStorageBase line, UnitSystem newUnitSystem)
        {
            KeywordLineStorage lineCast = line as KeywordLineStorage;

            int origCount = Content.Count;
            int newCount = lineCast.Content.Count;

            // The loop runs to the longer of the two lengths. It updates shared positions in
            // place, appends entries the source has beyond this line, and trims entries this line
            // has beyond the source.
            for(int i = 0; i < origCount || i < newCount; i++)
            {
                if(i < origCount && i < newCount)
                {
                    //If the storage items are compatible, push the new content over them; otherwise replace them.
                    if(Content[i].MatchesSyntax(lineCast.Content[i]))
                    {
                        Content[i].MergeDataFrom(lineCast.Content[i]);
                    }
                    else
                    {
                        Content[i] = lineCast.Content[i];
                    }
                }
                else if(i >= origCount)
                {
                    Content.Add(lineCast.Content[i]);
                    continue;
                }
                else if(i >= newCount)
                {
                    // RemoveAt always targets index newCount because each removal shifts the next
                    // surplus entry into that slot. For example, with origCount 5 and newCount 3,
                    // passes i=3 and i=4 both remove index 3, leaving 3 entries.
                    Content.RemoveAt(newCount);
                    continue;
                }
            }

            OriginalLine = lineCast.OriginalLine;
            TrailingNonValue = lineCast.TrailingNonValue;
            // This is recomputed from the merged content rather than copied, because the merged
            // entries may differ from both originals.
            RequiredEntriesBlank = ContainsBlankRequiredEntries(Content);
            Type = lineCast.Type;
        }
        public override bool ContainsEntry(string Entry)
        {
            return ContainsEntry(Entry, null);
        }
        public override bool ContainsNonBlankEntry(string Entry)
        {
            string entryValue;
            if (GetEntryValue(Entry, out entryValue))
            {
                return !string.IsNullOrEmpty(entryValue);
            }

            return false;
        }
        public override bool ContainsEntry(string Entry, string Value)
        {
            string entryValue;
            if (GetEntryValue(Entry, out entryValue))
            {
                if (Value == null)
                {
                    return true;
                }

                // Matching is case-insensitive. A null Value only tests that an entry with that
                // name exists.
                return entryValue.Equals(Value, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }
        /// <summary>
        /// Returns the first entry with the specified name, or null.
        /// </summary>
        internal override KeywordEntryStorage GetEntry(string name)
        {
            return Content.FirstOrDefault(e => e.EntrySyntax.Name == name);
        }
        /// <summary>
        /// Returns the evaluated values of all entries with the specified name.
        /// </summary>
        internal IEnumerable<string> GetEntryEvaluatedValues(string name)
        {
            return Content.Cast<KeywordEntryStorage>().Where(e => e.EntrySyntax.Name == name).Select(e => e.EvaluatedValue);
        }
        /// <summary>
        /// Counts the entries with the specified name.
        /// </summary>
        internal int CountEntries(string name)
        {
            int count = 0;
            foreach (KeywordEntryStorage l in Content)
            {
                if (l.EntrySyntax.Name == name)
                {
                    count++;
                }
            }

            return count;
        }
        #endregion //Public/Protected Methods

        #region Misc Serialization Items
        /// <summary>
        /// Original line of text.
        /// </summary>
        [XmlAttribute]
        public string OriginalLine
        {
            get
            {
                return _originalLine;
            }
            set
            {
                if(_originalLine != value)
                {
                    // The old include reference is removed under the old file name before the text
                    // changes. After the change the name is recomputed, and the new name is
                    // registered only if the line is still an include.
                    if(IsInclude && TopContainer != null)
                        TopContainer.RemoveExternalFolder(_includedFileName);

                    _originalLine = value;

                    // This must run between the removal and the re-add, because it replaces
                    // _includedFileName and IsInclude.
                    OnIncludeStatusChanged();

                    if(IsInclude && TopContainer != null)
                        TopContainer.AddExternalFolder(_includedFileName);
                }
            }
        }
        /// <summary>
        /// Indicates unknown trailing non-empty (spaces, maybe a comment) characters upon real line data... whatever those might be?
        /// </summary>
        [XmlAttribute]
        public string TrailingNonValue { get; set; }
        /// <summary>
        /// Recognized keyword line syntax definition (used for recognized lines).
        /// </summary>
        [XmlElement("KeywordLineSyntax")]
        public KeywordLineSyntax LineSyntax
        {
            get
            {
                return base._content as KeywordLineSyntax;
            }
            set
            {
                base._content = value;

                EstablishDefinitionLock();
            }
        }
        /// <summary>
        /// Indicates whether the original line was recognized and handled or not.
        /// </summary>
        [XmlAttribute]
        public SyntaxLineType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if(_type != value)
                {
                    _type = value;

                    // IsInclude is recomputed first so the reference below is added or removed
                    // according to the new type.
                    OnIncludeStatusChanged();

                    if (TopContainer != null)
                    {
                        if (IsInclude)
                        {
                            TopContainer.AddExternalFolder(_includedFileName);
                        }
                        else
                        {
                            // This removal also runs when the line was never an include;
                            // _includedFileName is null in that case.
                            TopContainer.RemoveExternalFolder(_includedFileName);
                        }
                    }
                }
            }
        }
        #endregion //Misc Serialization Items
        #region Misc Fields/Properties
        private ObservableStorageCollection<KeywordEntryStorage> _content;

        private Dictionary<string, List<string>> _definedValuesByType;

        private Dictionary<string, DefinitionScopes> _definitionScopesByType;

        private string _parentSectionName;

        private SyntaxLineType _type;

        private string _originalLine;

        private string _includedFileName;

        private ResourceLock _definitionsAccessLock;

        /// <summary>
        /// Indicates whether this line's content adheres to the constraints outlined for it.
        /// </summary>
        [XmlIgnore]
        public bool IsValid { get; private set; }
        /// <summary>
        /// Indicates whether the line syntax declares any value definitions.
        /// </summary>
        internal bool HasParameterDefinitions { get; private set; }
        [XmlIgnore]
        public string[] DefinitionTypes { get; private set; }
        [XmlIgnore]
        public bool RequiredEntriesBlank { get; private set; }
        /// <summary>
        /// Indicates whether this line is part of a file included by another file.
        /// </summary>
        [XmlIgnore]
        public bool IsExternal { get; private set; }
        /// <summary>
        /// Returns true only if this line is the result of successfully parsing a keyword #include directive.
        /// </summary>
        [XmlIgnore]
        public bool IsInclude { get; private set; }
        #endregion //Misc Fields/Properties
        #region Storage Collection
        /// <summary>
        /// Collection of content entries within this line.
        /// </summary>
        [XmlElement("KeywordEntryStorage")]
        public ObservableStorageCollection<KeywordEntryStorage> Content
        {
            get
            {
                return _content;
            }
            private set
            {
                SetContent(value);
            }
        }
        /// <summary>
        /// Indicates whether this line has no content entries.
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
        /// Attempts to empty this line and sets new content if possible.
        /// </summary>
        /// <param name="newContent">Object to set this line's content to.</param>
        public void SetContent(IEnumerable<KeywordEntryStorage> newContent)
        {
            // Content is cleared first; a null argument leaves the line empty.
            _content.Clear();
            if (newContent != null)
            {
                _content.AddRange(newContent);
            }
        }
        protected override void OnTopContainerChanging(KeywordFileStorage value)
        {
            // Only include lines hold a file reference. That reference moves from the old top
            // container to the new one before the container changes.
            if(IsInclude)
            {
                if (TopContainer != null)
                {
                    TopContainer.RemoveExternalFolder(_includedFileName);
                }

                if(value != null)
                {
                    value.AddExternalFolder(_includedFileName);
                }
            }
        }
        protected override void OnTopContainerChanged()
        {
            // Relationships are set up again once the line has a top container, because entries
            // resolve references through it.
            Content.ForEach(e => e.UpdateTopContainer());

            //Get the parent section and cache it's name in order to determine some information at higher levels of storage container.
            KeywordFileSectionStorage parent = this.GetAncestor<KeywordFileSectionStorage>(); //Heavy lifting here...
            // The section name is cached so later constraint checks can use it without walking up
            // the tree.
            if(parent != null)
            {
                _parentSectionName = parent.Name;
            }
        }
        #endregion //Storage Collection
        #region Serialization
        public override void SerializeToText(StreamWriter TXTStorageStream, bool includeExternalContent, ref bool isNewStream)
        {
            // Lines from included files are skipped entirely unless external content is requested,
            // including the line break before them.
            if (TXTStorageStream == null) return;

            //Don't include external content if this option is false...
            if (!includeExternalContent && IsExternal) return;
            
            //If this is the start of the stream; this will usually only happen after a new instance of this class is created out of nothing.
            if (isNewStream)
            {
                isNewStream = false;
            }
            else
            {
                TXTStorageStream.WriteLine();
            }

            // Matched lines are rebuilt from their entries plus any trailing text. Other lines are
            // written back as their original text.
            if (Type == SyntaxLineType.Matched)
            {
                using( WaitToReadLock() )
                {
                    // Null slots in the content are skipped.
                    foreach (KeywordEntryStorage l in Content.Where(e => e != null))
                    {
                        TXTStorageStream.Write(l.ToString());
                    }
                }

                //trailing 'non-value's ... whatever those are?
                if (TrailingNonValue != null)
                {
                    TXTStorageStream.Write(TrailingNonValue);
                }
            }
            else
            {
                //It would seem rare for line original line, type and lineSyntax to be set such that this would NOT occur.
                if (OriginalLine != null)
                {
                    TXTStorageStream.Write(OriginalLine);
                }
            }
        }
        #endregion //Serialization
        #region Line Validation
        /// This method iterates through all parsed entries on a line and attempts to validate their content
        /// against syntax definitions. Also, it checks each of those definitions to make sure they conform
        /// to requirements. If an invalid definition is detected during the validation step, it is marked
        /// invalid and added to the file issues collection.
        ///
        /// After checking for undefined syntax lines, constraints on known construct lines are tested.
        internal override bool ValidateSyntax(List<Issue> fileIssues, string inputFileExecutingDirectory)
        {
            // -1 marks "not looked up yet", so the possibly costly line search runs at most once
            // per validation and only when an issue is raised.
            int cachedNumber = -1;

            //A provider for the line index for any issues raised about problems detected on this line.
            Func<int> findLine = delegate
            {
                //We are prepared to assume that this line will not move.
                if (-1 == cachedNumber)
                {
                    cachedNumber = TopContainer.FindLineForStorage(this);
                }

                return cachedNumber;
            };

            //This line is alive until shown otherwise.
            IsValid = true;

            //Clean up what may have been left over from the last attempt at validation.
            SyntaxIssues.Clear();

            //Does this line violate any conditions of an invalid function?
            if(LineSyntax != null && LineSyntax.SyntaxConstraint != null)
            {
                foreach(InvalidWhen iw in LineSyntax.SyntaxConstraint)
                {
                    // A constraint that evaluates true describes an invalid state, so a true
                    // result raises the issue.
                    if(iw.Validate(TopContainer, this.GetAncestor<KeywordFileSectionStorage>(), this))
                    {
                        Issue issue = new Issue(iw.ErrorMessage, IssueLevelConverter.Convert(iw.Level), findLine());
                        SyntaxIssues.Add(issue);
                        fileIssues.Add(issue);
                        IsValid = false;
                    }
                }
            }

            switch (Type)
            {
                //Check for unrecognized lines.
                case SyntaxLineType.Unmatched:
                    //NOTE: For unrecognized lines, we will try to match the line text to entries in the base template.
                    //In some cases, we will be able to suggest lines to make the input file compatible with whatever
                    //syntax would-be/has-been needed.
                    KeywordFileSectionStorage parentSectionOfUnrecognizedItem = this.GetAncestor<KeywordFileSectionStorage>();

                    string suggestion = null;
                    if (parentSectionOfUnrecognizedItem != null)
                    {
                        // When the parent section can suggest a replacement for the text, that
                        // suggestion is reported instead of the generic parse error.
                        suggestion = parentSectionOfUnrecognizedItem.HasSuggestionForOriginalLine(OriginalLine);
                    }

                    if (suggestion != null)
                    {
                        fileIssues.Add(new Issue(suggestion, IssueLevels.Warning, findLine()));
                    }
                    else
                    {
                        fileIssues.Add(new Issue("Parse error, line or part of the line is not recognized.", IssueLevels.Warning, findLine()));
                    }
                break;
                case SyntaxLineType.PreprocessorDirective:
                    string directiveName = OriginalLine.TrimStart('#');
                    // A directive is known when its name, without leading '#', begins with a known
                    // directive name.
                    if(KeywordTemplateInfo.KnownDirectives.FirstOrDefault(e => directiveName.StartsWith(e.Name)) == null)
                    {
                        fileIssues.Add(new Issue("An unrecognized #directive pattern was detected on this keyword line.", IssueLevels.Warning, findLine()));
                    }
                    else if (OriginalLine.StartsWith("#include"))
                    {
                        fileIssues.Add(new Issue("This file isn't complete, it relies on external includes.", IssueLevels.Warning, findLine()));
                        // Skipping 9 characters drops "#include" plus the separator that follows
                        // it. Math.Min keeps a bare "#include" of length 8 from throwing; it
                        // yields an empty name instead, which is reported below as a missing file
                        // name.
                        string includeFileName = OriginalLine.Substring(Math.Min(9, OriginalLine.Length)).Trim();

                        string normalizedName = CommonOperations.StripQuotes(includeFileName, true);

                        //Empty name?
                        if(string.IsNullOrWhiteSpace(normalizedName))
                        {
                            fileIssues.Add(new Issue("The include block is missing a file name.", IssueLevels.Warning, findLine()));
                        }
                        //Name is unacceptable for windows?
                        else if (!CommonOperations.IsValidPath(normalizedName, false))
                        {
                            fileIssues.Add(new Issue("The include block contains invalid characters in the file name or an unusable path.", IssueLevels.Warning, findLine()));
                        }
                        //Will a space jack the name up for Genie?
                        else if(normalizedName.Contains(' ') && !CommonOperations.IsQuotedLine(includeFileName, true))
                        {
                            fileIssues.Add(new Issue("The include block contains a file name with spaces but the name isn't quoted.", IssueLevels.Warning, findLine()));
                        }
                        else if(normalizedName.StartsWith(@"~\"))
                        {
                            fileIssues.Add(new Issue("The file path for the include block format is special (home folder relative) and may not work as intended.", IssueLevels.Warning, findLine()));
                        }
                        //Does it match the filename version that they don't want?
                        else
                        {
                            string extension = Path.GetExtension(normalizedName).Trim('.');
                            string extensionMatch = Dimensions.FileExtensionFromUnitSystem(TopContainer.ConstraintHelper.UnitSystem).TrimStart('.');

                            // Accepted extensions are "gen" and the extension for the container's
                            // unit system, compared without dots and ignoring case.
                            if (!extension.Equals("gen", StringComparison.OrdinalIgnoreCase) && !extension.Equals(extensionMatch, StringComparison.OrdinalIgnoreCase))
                            {
                                fileIssues.Add(new Issue(String.Format("Include files must have a file name with matching units. Rename this file with a filename extension of '{0}'.", extensionMatch), IssueLevels.Warning, findLine()));
                            }
                            else
                            {
                                // Relative include names are resolved against the input file's
                                // directory.
                                if(!Path.IsPathRooted(normalizedName))
                                {
                                    normalizedName = Path.Combine(inputFileExecutingDirectory, normalizedName);
                                }

                                try
                                {
                                    // GetFullPath is called only so that a malformed path throws
                                    // and is reported by the handlers below.
                                    Path.GetFullPath(normalizedName); //Test getting an absolute path, check for exceptions that fire off.
                                    if(!File.Exists(normalizedName))
                                    {
                                        fileIssues.Add(new Issue(String.Format("This file is missing a known include file with the name {0}.", normalizedName), IssueLevels.Warning, findLine()));
                                    }
                                }
                                catch(PathTooLongException)
                                {
                                    fileIssues.Add(new Issue("The specified file path was too long.", IssueLevels.Warning, findLine()));
                                }
                                catch(NotSupportedException)
                                {
                                    fileIssues.Add(new Issue("The file path for the include block contains an invalid character and may not be found.", IssueLevels.Warning, findLine()));
                                }
                                catch(System.Security.SecurityException)
                                {
                                    fileIssues.Add(new Issue(String.Format("The current user ({0}) doesn't have permissions to access the file path for this include block.", Environment.UserName) + " Running as administrator might help the situation.", IssueLevels.Warning, findLine()));
                                }
                                catch
                                {
                                    fileIssues.Add(new Issue("The file path for the include block was bad and may not be found.", IssueLevels.Warning, findLine()));
                                }
                            }
                        }
                    }
                break;
                //Check for empty required entries in recognized lines.
                case SyntaxLineType.Matched:
                    //NOTE: If an empty line is required, this isn't enough to identify the lack of content as an issue. That depends on the template's conditions.
                    //The TopContainer object contains special processing that would be needed to determine these conditions.
                    if (RequiredEntriesBlank)
                    {
                        fileIssues.Add(new Issue("Some required entries on this line are blank.", IssueLevels.Warning, findLine()));
                    }
                break;
            }

            // File references are checked only when the input file directory is itself a usable
            // path.
            if(CommonOperations.IsValidPath(inputFileExecutingDirectory, false))
            {
                //Hunt for special situations involving file paths
                foreach(KeywordEntryStorage k in Content.Where(e => e.IsFileReference && e.EntrySyntax.Relationship != RelationshipTypes.Generated))
                {
                    //No special handling if it's not a real path at all.
                    string normalizedContent = CommonOperations.StripQuotes(k.EvaluatedValue, true);
                    if(CommonOperations.IsValidPath(normalizedContent, false))
                    {
                        //See if this is an absolute path, in which case we leave it alone...
                        try
                        {
                            // Path.Combine returns the second path unchanged when it is rooted, so
                            // absolute references keep their location.
                            string combinedName = Path.Combine(inputFileExecutingDirectory, normalizedContent);

                            //Will normalize slashes for us later on.
                            normalizedContent = CommonOperations.NormalizePath(combinedName);

                            //If somehow we get here, force an exception.
                            if(normalizedContent == null)
                            {
                                // A null normalized path is handled by forcing GetFullPath, so the
                                // failure lands in the catch blocks below.
                                Path.GetFullPath(combinedName);
                            }

                            //The file isn't found with the original extension.
                            if(!File.Exists(normalizedContent))
                            {
                                bool found = false;

                                //Will be null and fail on an unknown unit-system.
                                if(k.EntrySyntax.AllowDefaultExtension)
                                {
                                    normalizedContent = CommonOperations.EnsureExtension(normalizedContent, Dimensions.FileExtensionFromUnitSystem(TopContainer.ConstraintHelper.UnitSystem));
                                    found = File.Exists(normalizedContent);
                                }

                                if(!found)
                                {
                                    k.Issue = new Issue(String.Format("Unable to find the specified file at the location: {0}", normalizedContent), IssueLevels.Warning, findLine());
                                }
                            }
                        }
                        catch(PathTooLongException)
                        {
                            fileIssues.Add(new Issue("The value of an include block was too long for the system to process.", IssueLevels.Warning, findLine()));
                        }
                        catch(NotSupportedException)
                        {
                            fileIssues.Add(new Issue("The file path for the include block contains an invalid character and may not be found.", IssueLevels.Warning, TopContainer.FindLineForStorage(this)));
                        }
                        catch(System.Security.SecurityException)
                        {
                            fileIssues.Add(new Issue(String.Format("The current user ({0}) doesn't have permissions to access the target of an include block.", Environment.UserName), IssueLevels.Warning, TopContainer.FindLineForStorage(this)));
                        }
                        catch(Exception ex)
                        {
                            string message = String.Format("The value of an include block was problematic and could not be processed, here's the message attached to the exception: {0}", ex.Message);
                            // Unexpected failures are attached to the entry at Info level, and the
                            // entry stays valid.
                            k.Issue = new Issue(message, IssueLevels.Info, TopContainer.FindLineForStorage(this));
                        }
                    }
                    else
                    {
                        // A blank value that is not a path raises nothing. A non-blank one is
                        // marked invalid.
                        if(!String.IsNullOrWhiteSpace(k.EvaluatedValue))
                        {
                            k.Issue = new Issue("The pattern used to specify this file is either invalid or unrecognized.", IssueLevels.Error, findLine());
                            k.IsValid = false;
                        }
                    }
                }
            }

            bool localValidForEntry = true;
            // Only entries that carry an issue are consulted. Their issues are added to the file
            // list and their validity is combined.
            foreach(KeywordEntryStorage l in Content.Where(e => e.HasIssue))
            {
                localValidForEntry     &= l.IsValid;
                fileIssues.Add(l.Issue);
            }

            // The line is valid only when its constraints passed and every entry with an issue is
            // still valid.
            return localValidForEntry && IsValid;
        }
        #endregion //Line Validation

        #region Basic Hash for Diff Op
        /// <summary>
        /// Calculates a hash that represents the content of the line.
        /// </summary>
        public override int GetValueHashCode()
        {
            using( WaitToReadLock() )
            {
                //Per-item hash allows us to ignore order (for contents) and still get a matching hashcode.
                int hashCode = 0;
                // The same order-independent XOR rule applies, using a hash that ignores entry
                // level.
                Content.ForEach(e => hashCode ^= e.ComputeHashCode());

                return hashCode;
            }
        }
        #endregion

        #region Internal Helpers
        /// <summary>
        /// Convenience function that gets the first entry with the specified name, if it exists.
        /// </summary>
        KeywordEntryStorage FindEntryStorage(string name)
        {
            KeywordEntryStorage store = Content.FirstOrDefault(e => e.EntrySyntax.Name == name);

            // For a list entry, a lookup by name appends a fresh entry whenever the first match
            // already holds a value, or whenever the list accepts empty entries. Each
            // SetEntryValue on a list name therefore adds a list item instead of overwriting one.
            if (store != null && store.EntrySyntax.List && (store.EntrySyntax.ListAcceptsEmptyEntries || (store.Value != null && store.Value.Length > 0)))
            {
                store = new KeywordEntryStorage(store.EntrySyntax, true, this, _unitSystem);
                Content.Add(store);
            }
            
            // When the name is not present yet, entries are created in syntax order from the
            // current content length up to the requested one. Earlier positional entries are
            // filled in first so the line stays aligned with its syntax.
            if (store == null)
            {
                // If the name does not occur in the syntax past Content.Count, this adds every
                // remaining ordered entry and still returns null.
                for (int k = Content.Count; k < LineSyntax.KeywordEntrySyntax.Length; k++)
                {
                    //Skip unimportant segments.
                    if (LineSyntax.KeywordEntrySyntax[k].OrderUnimportant && LineSyntax.KeywordEntrySyntax[k].Name != name)
                    {
                        continue;
                    }

                    KeywordEntryStorage newEntry = new KeywordEntryStorage(LineSyntax.KeywordEntrySyntax[k], false, this, _unitSystem);
                    Content.Add(newEntry);

                    if (LineSyntax.KeywordEntrySyntax[k].Name == name)
                    {
                        store = newEntry;
                        break;
                    }
                }
            }

            return store;
        }
        /// <summary>
        /// Used to insert placeholder lines where necessary.
        /// </summary>
        void AddPlaceholderLinesIfNecessary()
        {
            if (LineSyntax != null)
            {
                KeywordEntrySyntax lastRequiredEntry = LineSyntax.KeywordEntrySyntax.LastOrDefault(e => !e.Optional);
                if (lastRequiredEntry != null)
                {
                    // The returned entry is discarded. The call is made so that every entry up to
                    // the last required one exists from construction onward.
                    FindEntryStorage(lastRequiredEntry.Name); //This builds one for future use; we don't need it right now.
                }
            }
        }
        bool CheckListDefinition()
        {
            //A list definition must have this definition...
            if (LineSyntax != null && LineSyntax.KeywordValueDefinition != null)
            {
                if (LineSyntax.KeywordValueDefinition.FirstOrDefault(e => e.Type == "List") != null)
                {
                    //It must have exactly two entries with the second being a list definition parameter.
                    if (Content != null && Content.Count == 2 && Content[1] != null)
                    {
                        // A list definition needs a "List" definition type and exactly two
                        // entries, where the second holds a list parameter.
                        return KeywordFileStorage.IsListParameter(Content[1].Value);
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// If a line definition's string is available, sets the DependentEntryHasIssue flag on an entry of the specified name.
        /// </summary>
        void MarkRequiredEntryWithIssue(string itemName)
        {
            // The parameter is copied to a local before the lambda uses it.
            string iN = itemName; //lambda needs a locally declared/assigned variable, smg there I know.
            if (!string.IsNullOrEmpty(iN))
            {
                KeywordEntryStorage keStore = this.Content.FirstOrDefault(e => e.EntrySyntax.Name == iN);
                if (keStore != null)
                {
                    keStore.DependentEntryHasIssue = true;
                }
            }
        }
        void ResetRequiredEntriesIssueFlags()
        {
            foreach (KeywordEntryStorage store in Content)
            {
                store.DependentEntryHasIssue = false;
            }
        }
        bool ContainsBlankRequiredEntries(ObservableStorageCollection<KeywordEntryStorage> _content)
        {
            foreach (KeywordEntryStorage l in _content)
            {
                if (!l.EntrySyntax.TagOnly && !l.EntrySyntax.Optional)
                {
                    // A value of only whitespace counts as blank. Tag-only and optional entries
                    // are never counted.
                    if (l.Value.Trim().Length < 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        void ClearCurrentDefinitions()
        {
            if (_definitionsAccessLock == null || _definedValuesByType == null)
                throw new InvalidOperationException("This operation can't be made on line storage that doesn't have a definition lock and content.");

            using( _definitionsAccessLock.WaitToWrite() )
            {
                foreach (List<string> value in _definedValuesByType.Values)
                {
                    value.Clear();
                }
            }
        }
        /// <summary>
        /// Create locks and dictionaries for entries, using content from syntax.
        /// </summary>
        void EstablishDefinitionLock()
        {
            // Placeholder lines built with placeHolderLineOnly have no lock or dictionary and
            // return here. All definition methods throw on such lines.
            if (LineSyntax == null) return; //Don't perform unwanted actions in a comparison or partial object scenario.

            //Locks are needed to setup relationship definitions...
            if (_definitionsAccessLock == null || _definedValuesByType == null) return;

            using( _definitionsAccessLock.WaitToWrite() )
            {
                HasParameterDefinitions = false;
                DefinitionTypes = null;

                // The dictionaries are rebuilt whenever LineSyntax is assigned, so definition keys
                // always match the current syntax.
                _definedValuesByType.Clear();

                //Value scoping is only checked when we have values for the current scope; if a value belongs to another scope it won't be checked.
                _definitionScopesByType = null;

                if (LineSyntax.KeywordValueDefinition != null)
                {
                    HasParameterDefinitions = LineSyntax.KeywordValueDefinition.Length > 0;
                    DefinitionTypes = LineSyntax.KeywordValueDefinition.Select(e => e.Type).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                    _definitionScopesByType = new Dictionary<string, DefinitionScopes>();

                    foreach (KeywordValueDefinition definition in LineSyntax.KeywordValueDefinition)
                    {
                        // Repeated definition types share one list; the last definition's scope is
                        // the one kept.
                        _definedValuesByType[definition.Type] = new List<string>();
                        _definitionScopesByType[definition.Type] = definition.Scope;
                    }
                }
            }
        }
        void OnIncludeStatusChanged()
        {
            // A line counts as an include only when it is a preprocessor directive and its text
            // begins with "#include". Both Type and OriginalLine setters call this, so both must
            // keep it up to date.
            IsInclude = (Type == SyntaxLineType.PreprocessorDirective && OriginalLine.StartsWith("#include"));

            if(IsInclude)
            {
                // This uses the same 9-character skip as ValidateSyntax, so the tracked include
                // name matches the name that gets validated. Unlike there, it is not trimmed
                // before the quotes are stripped.
                _includedFileName = CommonOperations.StripQuotes(OriginalLine.Substring(Math.Min(9, OriginalLine.Length)), true);
            }
            else
            {
                _includedFileName = null;
            }
        }
        #endregion
        #region IComparable Interface
        /// <summary>
        /// CompareTo implemention to aid in collection operations.
        /// </summary>
        public int CompareTo(object obj)
        {
            KeywordLineStorage d = obj as KeywordLineStorage;
            if (d == null || d.LineSyntax != LineSyntax)
            {
                // Lines with a different syntax object, or non-line objects, always compare as -1.
                // Any other mismatch returns 1, so only 0 means equal.
                return -1;
            }
            if (d.IsExternal != IsExternal)
            {
                return 1;
            }
            if (d.Content.Count != Content.Count)
            {
                return 1;
            }
            for (int i = 0; i < Content.Count; i++)
            {
                // Entry syntax is compared by reference, as is the line syntax above.
                if (d.Content[i].EntrySyntax != Content[i].EntrySyntax)
                {
                    return 1;
                }

                string Entry1Value = d.Content[i].Value;
                string Entry2Value = Content[i].Value;
                // Null and empty values are treated as equal. A blank value never matches a
                // non-blank one.
                if (!string.IsNullOrEmpty(Entry1Value) || !string.IsNullOrEmpty(Entry2Value))
                {
                    if(string.IsNullOrEmpty(Entry1Value) || string.IsNullOrEmpty(Entry2Value))
                    {
                        return 1;
                    }

                    if (!d.Content[i].Value.Equals(Content[i].Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }
        #endregion
        #region Internal Constrained Checking

        internal void CheckAllConstrained()
        {
            if(_definitionsAccessLock == null || _definedValuesByType == null)
            {
                throw new InvalidOperationException("This operation can't be made on line storage that doesn't have a definition lock and content.");
            }

            // Constraint checks are skipped for detached lines and temporary containers, but the
            // flags are reset only when the checks run.
            if (HasParameterDefinitions && TopContainer != null && !TopContainer.IsTemporary)
            {
                // Flags are cleared first so that only failures from this pass remain marked.
                ResetRequiredEntriesIssueFlags();

                using( _definitionsAccessLock.WaitToRead() )
                {
                    foreach (KeywordValueDefinition keyDef in LineSyntax.KeywordValueDefinition)
                    {
                        // Only definition types that disallow duplicates are checked. A type
                        // without a dictionary entry is skipped.
                        if (!keyDef.AllowDuplicates && _definedValuesByType.ContainsKey(keyDef.Type))
                        {
                            List<string> dupValues = _definedValuesByType[keyDef.Type];

                            // && binds tighter than ||. A multi-value list is checked as a list
                            // and a single value is checked as one item; an empty list is never
                            // checked.
                            if (dupValues.Count > 1 && !TopContainer.ConstraintHelper.IsDefinedValueOfSection(_parentSectionName, keyDef.Type, dupValues) ||
                                dupValues.Count == 1 && !TopContainer.ConstraintHelper.IsDefinedValueOfSection(_parentSectionName, keyDef.Type, dupValues[0]))
                            {
                                // A direct definition flags its source entry. A generated one
                                // flags every entry that could have fed the range; empty names are
                                // ignored by MarkRequiredEntryWithIssue.
                                if (keyDef.Direct != null)
                                {
                                    MarkRequiredEntryWithIssue(keyDef.Direct);
                                }
                                else
                                {
                                    MarkRequiredEntryWithIssue(keyDef.GenStart);
                                    MarkRequiredEntryWithIssue(keyDef.GenEnd);
                                    MarkRequiredEntryWithIssue(keyDef.GenCount);
                                    MarkRequiredEntryWithIssue(keyDef.GenIncr);
                                }
                            }
                        }
                    }
                }
            }

            //Mainly to make sure the reported entry is unset when the value is found to be valid...
            foreach (KeywordEntryStorage l in Content)
            {
                // This runs even when the checks above were skipped, so each entry can clear an
                // issue reported earlier.
                l.CheckForIssuesWithRequiredEntries();
            }
        }
        /// <summary>
        /// Checks each entry's constraints and the definitions of this line, after a parse.
        /// </summary>
        internal void ValidateContent()
        {
            foreach (KeywordEntryStorage entry in Content)
            {
                entry.EvaluateConstraints();
            }
            if (_definitionsAccessLock != null && _definedValuesByType != null)
            {
                CheckAllConstrained();
            }
            UpdateRequiredEntriesBlank();
        }

        /// <summary>
        /// The values of this line's entries that contain the text, ignoring case.
        /// </summary>
        internal IEnumerable<string> FindSimilarEntries(string value)
        {
            return Content.Where(e => e.Value != null && value != null && e.Value.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0).Select(e => e.Value).ToList();
        }

        public void UpdateRequiredEntriesBlank()
        {
            RequiredEntriesBlank = ContainsBlankRequiredEntries(Content);
        }
        #endregion
    }
}
