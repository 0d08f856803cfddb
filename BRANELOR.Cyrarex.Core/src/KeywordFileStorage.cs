/*
 * Holds a parsed keyword file as a tree of section, keyword and line storage objects, with a
 * read/write lock that guards the top-level content. Most queries walk that tree in order and
 * count line storages, so line numbers come from position in the tree rather than from stored
 * numbers. Lines are flattened into two cached lists that are rebuilt only when empty, so
 * ClearCachedLines has to run after the tree changes before line, equation or validation work is
 * trusted. DetermineParamValues reads the PARAMETERS keyword, splits list parameters with
 * ResolveListParameter and passes the result to the constraint helper, which also carries the
 * defined items and unit system behind several properties and events. Separate case-insensitive
 * collections record external folders and hydro data files by their relationship type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.MathsParser;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;
using Wintellect.Threading.ResourceLocks;


namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Only Content is serialized to XML, with one element name per storage type; every other
    /// public property is marked XmlIgnore.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class KeywordFileStorage : IStorageContainer<KeywordStorageBase>, IKeywordSerializable, IStorageContainer, ISynchronizable
    {
        private ObservableStorageCollection<KeywordStorageBase> _content;
        /// <summary>
        /// Read/write lock returned by WaitToReadLock and WaitToWriteLock; callers hold it for the
        /// lifetime of a using block.
        /// </summary>
        private ResourceLock _contentAccessLock;

        //Cached lines
        private List<KeywordLineStorage> _allLines;
        /// <summary>
        /// Subset of _allLines whose Type is Matched, filled from _allLines on demand by
        /// GetMatchedLineList.
        /// </summary>
        private List<KeywordLineStorage> _matchingLines;

        //Backing fields
        private StorageConstraintHelper _constraintHelper;
        private readonly HashSet<string> externalFolders;
        /// <summary>
        /// The bool value is the entry's AllowDefaultExtension flag at the time the file was first
        /// registered.
        /// </summary>
        private readonly Dictionary<string, bool> shareableHydroDataFiles;
        private readonly Dictionary<string, bool> referenceFiles;
        private readonly Dictionary<string, bool> localCopyFiles;

        /// <summary>
        /// Set only by ValidateContent, so it reflects the content as of the last validation.
        /// </summary>
        private bool _hasVariations = false;

        /// <summary>
        /// Every new instance starts temporary, so ValidateContent does nothing until a caller sets
        /// IsTemporary to false.
        /// </summary>
        internal KeywordFileStorage(UnitSystem unitSystem)
        {
            _contentAccessLock = new MutexResourceLock();
            _content = new ObservableStorageCollection<KeywordStorageBase>(this);
            // Maps each parameter name, including expanded list names such as P_1, to the 1-based
            // line that defines it; rebuilt by DetermineParamValues.
            this.ParameterDefinitionLineNumbers = new Dictionary<string, int>();

            _allLines = new List<KeywordLineStorage>();
            _matchingLines = new List<KeywordLineStorage>();
            _constraintHelper = new StorageConstraintHelper(unitSystem);

            IsTemporary = true;
            // All four collections compare names ignoring case, so paths differing only in letter
            // case count as one entry.
            externalFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            this.referenceFiles = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            this.shareableHydroDataFiles = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            this.localCopyFiles = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        }

        #region Series Of Data for FileSettingsManager to Save FOA project file

        [XmlIgnore]
        public StorageConstraintHelper ConstraintHelper
        {
            get { return _constraintHelper; }
        }

        [XmlIgnore]
        public DefinedItemsCollection FileDefinedItems
        {
            get { return ConstraintHelper.FileDefinedItems; }
        }

        [XmlIgnore]
        public Dictionary<string, EqValue> EvaluatedParameters
        {
            get { return ConstraintHelper.EvaluatedParams; }
        }


        [XmlIgnore]
        public Dictionary<string, int> ParameterDefinitionLineNumbers { get; }

        /// <summary>
        /// A flag indicating whether or not this storage object is temporary. A temporary storage object is a throw-away
        /// one that is returned to allow the containing FileSettingsManager to receive messages about mocked up files
        /// (in those scenarios where the file settings manager is given the contents of a file). A temporary storage
        /// should not be taking notice of events such as ParametersChanged
        /// </summary>
        [XmlIgnore]
        public bool IsTemporary { get; set; }

        /// <summary>
        /// Returns the live set, so callers that add or remove change this storage directly.
        /// </summary>
        internal HashSet<string> ExternalFolders()
        {
            return this.externalFolders;
        }

        internal Dictionary<string, bool> ShareableHydroDataFiles()
        {
            return this.shareableHydroDataFiles;
        }

        internal Dictionary<string, bool> LocalCopyFiles()
        {
            return this.localCopyFiles;
        }

        internal Dictionary<string, bool> ReferenceFiles()
        {
            return this.referenceFiles;
        }

        [XmlIgnore]
        public bool HasVariations
        {
            get { return this._hasVariations; }
        }

        private void _setHasVariations(bool value)
        {
            this._hasVariations = value;
        }
        #endregion


        #region Events

        /// <summary>
        /// External interface, just delegated to the ConstraintHelper. When the
        /// defined items have been updated, this event is raised
        /// </summary>
        public event EventHandler DefinedItemsChanged
        {
            // Handlers are stored on the current constraint helper, so they are not carried over
            // to a helper created elsewhere, such as by Duplicate.
            add { ConstraintHelper.DefinedItemsChanged += value; }
            remove { ConstraintHelper.DefinedItemsChanged -= value; }
        }

        /// <summary>
        /// External interface, just delegated to the ConstraintHelper. Used to notify a change
        /// if the parameters have been changed
        /// </summary>
        public event EventHandler ParametersChanged
        {
            add { ConstraintHelper.ParametersChanged += value; }
            remove { ConstraintHelper.ParametersChanged -= value; }
        }

        /// <summary>
        /// Called when the validation progress of the file storage has been completed.
        /// </summary>
        public event EventHandler ValidationFinished;
        #endregion

        /// <summary>
        /// Meant as the last call on this instance: the helper is set to null and the lock
        /// disposed, and most members use one or the other.
        /// </summary>
        internal void Cleanup()
        {
            Content.Clear();
            _constraintHelper = null;
            _contentAccessLock.Dispose();
        }

        #region API Serialization
        /// <summary>
        /// A null stream is ignored without error; a new serializer is built on every call and the
        /// write happens under the read lock.
        /// </summary>
        public void SerializeToXML(StreamWriter XMLStorageStream)
        {
            if (XMLStorageStream != null)
            {
                XmlSerializer ObjSerializer = new XmlSerializer(typeof(KeywordFileStorage));

                using (WaitToReadLock())
                {
                    ObjSerializer.Serialize(XMLStorageStream, this);
                }
            }
        }

        /// <summary>
        /// Each non-null top-level element writes itself in order, and isNewStream is passed by
        /// reference from one element to the next, so a change made by one element is seen by the
        /// following one.
        /// </summary>
        public void SerializeToText(StreamWriter TXTStorageStream, bool includeExternalContent, ref bool isNewStream)
        {
            if (TXTStorageStream != null)
            {
                using (WaitToReadLock())
                {
                    foreach (var objStorageToSerialize in Content.Where(e => e != null))
                    {
                        ((IKeywordSerializable)objStorageToSerialize).SerializeToText(TXTStorageStream, includeExternalContent, ref isNewStream);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a new hierarchy from the items in current
        /// </summary>
        /// <param name="convertToBase">If we should convert everything to the base type system eg SI</param>
        /// <returns></returns>
        public KeywordFileStorage Duplicate(bool convertToBase)
        {
            // With convertToBase the copy gets UnitSystem.Invalid instead of this storage's unit
            // system. The copy has a fresh constraint helper, so evaluated parameters and defined
            // items are not copied, and it starts out temporary.
            KeywordFileStorage newStorage = new KeywordFileStorage(convertToBase ? UnitSystem.Invalid : ConstraintHelper.UnitSystem);
            foreach (KeywordStorageBase contentElement in Content)
            {
                newStorage.Content.Add(contentElement.FullContainerClone(convertToBase));
            }
            return newStorage;
        }

        /// <summary>
        /// Finds the first FileSectionStorage in the document with the passed in Section Name
        /// </summary>
        public KeywordFileSectionStorage FindFirstFileSectionStorage(string sectionName)
        {
            if (sectionName == null)
            {
                return null;
            }
            // A leading '$' is dropped so "$Input" and "Input" find the same section; the name
            // comparison itself is case-sensitive and only the first match is returned.
            sectionName = sectionName.TrimStart('$');
            using (WaitToReadLock())
            {
                return _content.Where(e => e is KeywordFileSectionStorage)
                    .Where(e => ((KeywordFileSectionStorage)e).Name == sectionName)
                    .Select(e => e as KeywordFileSectionStorage)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Finds the keyword storage with the passed in name, currently used only by the
        /// ParameterController. This should only be called at the root of the storage hierarchy,
        /// so that it can search through multiple sections for the keyword
        /// </summary>
        public KeywordStorage FindFirstKeywordStorage(string keywordName, string sectionName)
        {
            if (keywordName == null)
            {
                return null;
            }

            using (WaitToReadLock())
            {
                // Called while the read lock is already held. When the named section exists, only
                // that section is searched, and a keyword missing there gives null with no
                // fallback to other sections.
                KeywordFileSectionStorage section = FindFirstFileSectionStorage(sectionName);
                if (section != null)
                {
                    return section.FindKeyword(keywordName);
                }
                else
                {
                    // Reached when sectionName is null or names no section: every section is
                    // searched in content order and the first hit wins.
                    foreach (KeywordFileSectionStorage currentSection in _content.Where(e => e is KeywordFileSectionStorage))
                    {
                        KeywordStorage keyword = currentSection.FindKeyword(keywordName);
                        if (keyword != null)
                        {
                            return keyword;
                        }
                    }
                }
            }
            return null;
        }

        public string FindFirstSectionWithKeyword(string keywordName)
        {
            if (keywordName == null)
            {
                return null;
            }
            // Leading '*' characters are removed before the lookup; the result is the name of the
            // first section that contains the keyword.
            keywordName = keywordName.TrimStart('*');
            using (WaitToReadLock())
            {
                foreach (KeywordFileSectionStorage section in this.Content.Where(e => e is KeywordFileSectionStorage))
                {
                    if (section.FindKeyword(keywordName) != null)
                    {
                        return section.Name;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Iterates through the keywords in the FileStorage, and rebuilds
        /// the list of active parameters, only 1 parameter block can ever be active
        /// at a time
        /// </summary>
        public void DetermineParamValues()
        {
            // If no PARAMETERS keyword is found, nothing is cleared or evaluated and the previous
            // parameter state is left in place.
            KeywordStorage paraKeywordStorage = FindFirstKeywordStorage("PARAMETERS", "Input");
            if (paraKeywordStorage != null)
            {
                var tempEvaluatedParams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                using (WaitToReadLock())
                {
                    ParameterDefinitionLineNumbers.Clear();

                    foreach (var paraLineStorage in paraKeywordStorage.GetMatchedLineList())
                    {
                        // Only lines with exactly two entries, a ParameterName followed by a
                        // ParameterValue, define a parameter; other lines in the block are
                        // skipped.
                        if (paraLineStorage.Content.Count == 2
                                && paraLineStorage.Content[0].EntrySyntax.Name == "ParameterName"
                                && paraLineStorage.Content[1].EntrySyntax.Name == "ParameterValue")
                        {
                            string paraName = paraLineStorage.Content[0].Value.Trim();
                            string paraValue = paraLineStorage.Content[1].Value.Trim();
                            // The first definition of a name wins, ignoring case; later lines with
                            // the same name, or with a blank name or value, are ignored.
                            if (!string.IsNullOrWhiteSpace(paraName) && !string.IsNullOrWhiteSpace(paraValue) && !tempEvaluatedParams.Keys.Contains(paraName))
                            {
                                var lineNumber = this.FindLineForStorage(paraLineStorage);

                                // For example, P with value "/1, 2/" defines P_1 = "1" and P_2 =
                                // "2", and both are recorded against the line of P.
                                if (IsListParameter(paraValue))
                                {
                                    var indParams = ResolveListParameter(paraName, paraValue);
                                    foreach (var indP in indParams)
                                    {
                                        // Expanded names follow the same first-definition-wins
                                        // rule as plain names.
                                        if (!tempEvaluatedParams.Keys.Contains(indP.Item1))
                                        {
                                            tempEvaluatedParams[indP.Item1] = indP.Item3;
                                            ParameterDefinitionLineNumbers[indP.Item1] = lineNumber;
                                        }
                                    }
                                }
                                else
                                {
                                    tempEvaluatedParams[paraName] = paraValue;
                                    ParameterDefinitionLineNumbers[paraName] = lineNumber;
                                }
                            }
                        }
                    }
                }

                // Evaluation runs after the read lock is released; the helper receives the raw
                // value strings, not parsed values.
                ConstraintHelper.Evaluate(tempEvaluatedParams);
            }
        }

        /// <summary>
        /// True for a trimmed value of at least two characters that starts and ends with '/'. For
        /// example, "/1,2/" and "//" are true, while "/" and "1,2" are false.
        /// </summary>
        public static bool IsListParameter(string paraValue)
        {
            if (string.IsNullOrWhiteSpace(paraValue)) { return false; }
            paraValue = paraValue.Trim();
            return paraValue.Length >= 2 && paraValue.StartsWith("/") && paraValue.EndsWith("/");
        }

        /// <summary>
        /// Returns (full name, label, value) triples. For P = "/#a: 1, 2/", the first item gets
        /// label "#a" from the "#...:" prefix and the second item has no label, giving ("P_#a",
        /// "#a", "1") and ("P_1", "1", "2").
        /// </summary>
        public static IEnumerable<Tuple<string, string, string>> ResolveListParameter(string paraName, string paraValue)
        {
            // Trim removes every leading and trailing '/', not just one from each end.
            var paraValTemp = paraValue.Trim(new[] { '/' });

            char seperator = ',';

            string trimmedParaValue = paraValTemp.Trim();

            List<Tuple<string, string>> indParaValues = new List<Tuple<string, string>>();

            // The lazy match stops at the first ':' after '#', and it is used only when it starts
            // at the very beginning of the current item.
            Regex commentBit = new Regex(@"#.*?:", RegexOptions.IgnoreCase);

            // Each pass removes one item and the separators after it, so the remaining text gets
            // shorter until it is empty.
            while (trimmedParaValue.Length > 0)
            {
                string commentSection = string.Empty;
                var commentMatch = commentBit.Match(trimmedParaValue);
                if (commentMatch.Success && commentMatch.Index == 0)
                {
                    commentSection = commentMatch.Captures[0].Value;
                    trimmedParaValue = trimmedParaValue.Substring(commentSection.Length);
                }

                int indexToSubstring = 0;
                bool inCommentBracket = false;
                bool inQuote = false;
                bool inMatrix = false;
                StringBuilder currentBuilder = new StringBuilder();

                for (; indexToSubstring < trimmedParaValue.Length; indexToSubstring++)
                {
                    char currentChar = trimmedParaValue[indexToSubstring];
                    // ElementAtOrDefault gives '\0' past the end, so a trailing '=' never opens a
                    // bracket.
                    var nextChar = trimmedParaValue.ElementAtOrDefault(indexToSubstring + 1);

                    bool isInSomething = inQuote || inCommentBracket || inMatrix;
                    // "=[" starts a region that runs to the next ']'. Quotes and "<...>" regions
                    // are tracked the same way, and commas inside any of them do not split items.
                    if (currentChar == '=' && nextChar == '[' && !isInSomething)
                    {
                        inCommentBracket = true;
                    }
                    else if (currentChar == '\"' && !inCommentBracket && !inMatrix)
                    {
                        inQuote = !inQuote;
                    }
                    else if (currentChar == ']' && inCommentBracket && !inMatrix && !inQuote)
                    {
                        inCommentBracket = false;
                    }
                    else if (currentChar == '<' && !isInSomething)
                    {
                        inMatrix = true;
                    }
                    else if (currentChar == '>' && inMatrix && !inQuote && !inCommentBracket)
                    {
                        inMatrix = false;
                    }
                    else if (!isInSomething && currentChar == seperator)
                    {
                        break;
                    }

                    currentBuilder.Append(currentChar);
                }

                string trimmedValue = currentBuilder.ToString().Trim();

                // TrimEnd keeps the '#' of the label, so "#a:" becomes "#a". A value with no label
                // gets an empty label here.
                indParaValues.Add(new Tuple<string, string>(commentSection.TrimEnd(':'), trimmedValue));
                // Leading commas, spaces and tabs are dropped, so ",," produces no empty item in
                // the middle. A comma at the very start still produces one empty item.
                trimmedParaValue = trimmedParaValue.Substring(indexToSubstring).TrimStart(seperator, ' ', '\t');
            }

            List<Tuple<string, string, string>> retVal = new List<Tuple<string, string, string>>();

            // Only happens when nothing is left after trimming, as with "//": the name is returned
            // unchanged with the text between the slashes as its value.
            if (indParaValues.Count == 0)
            {
                retVal.Add(new Tuple<string, string, string>(paraName, string.Empty, paraValTemp));
            }
            else
            {
                int counter = 1;

                foreach (var indParaValue in indParaValues)
                {
                    string itemLabel = indParaValue.Item1;
                    if (string.IsNullOrWhiteSpace(itemLabel))
                    {
                        // The counter moves on only for unlabelled items, so labelled items do not
                        // use up a number.
                        itemLabel = counter.ToString();
                        counter++;
                    }

                    retVal.Add(new Tuple<string, string, string>(string.Format("{0}_{1}", paraName, itemLabel), itemLabel, indParaValue.Item2));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Works from the cached matched-line list, so the cache must be current for every entry to
        /// be evaluated.
        /// </summary>
        public void EvaluateEquations()
        {
            using (WaitToReadLock())
            {
                foreach (var lineStorage in GetMatchedLineList())
                {
                    foreach (var entryStorage in lineStorage.Content)
                    {
                        entryStorage.Evaluate();
                    }
                }
            }
        }

        public void ValidateContent()
        {
            // Temporary storages skip validation entirely, and HasVariations is left as it was.
            if (IsTemporary) { return; }

            using (WaitToReadLock())
            {
                _setHasVariations(false);
                // Each Input section overwrites the flag, so with several Input sections the last
                // one decides whether HasVariations is true.
                foreach (KeywordFileSectionStorage fileSectionStorage in Content.OfType<KeywordFileSectionStorage>().Where(e => e.Syntax != null).Where(e => e.Syntax.Section == "Input"))
                {
                    _setHasVariations(fileSectionStorage.Content.OfType<KeywordStorage>().Where(e => e.Syntax != null).FirstOrDefault(e => e.Syntax.Name == "VARIATIONS") != null);
                }

                List<KeywordLineStorage> lineStorages = this.GetMatchedLineList();
                foreach (KeywordLineStorage lineStorage in lineStorages)
                {
                    lineStorage.ValidateContent();
                }
            }          
        }

        public List<Issue> ValidateLicense()
        {
            List<Issue> issues = new List<Issue>();

            using (WaitToReadLock())
            {
                foreach (KeywordFileSectionStorage section in Content.OfType<KeywordFileSectionStorage>())
                {
                    section.ValidateLicense(issues);
                }
            }

            return issues;
        }
        /// <summary>
        /// The template check runs before the read lock is taken; the duplicate-section and
        /// per-section checks run under it.
        /// </summary>
        public List<Issue> ValidateSyntax(string rootFolder)
        {
            List<Issue> issues = new List<Issue>();
            KeywordTemplateInfo.CheckKeywordFileByTemplate(this, issues);
            using (WaitToReadLock())
            {
                // Sections are grouped by name. For each name seen more than once, one warning is
                // raised at the line of the second occurrence; for example, three "Input" blocks
                // give one warning.
                var repeatedKeywordsInSections = this.Content.OfType<KeywordFileSectionStorage>().GroupBy(e => e.Name).Where(e => e.Count() > 1).Select(e => new { Keyword = e.Key, KeywordLineNum = this.FindLineForStorage(e.ElementAt(1)), });
                foreach (var n in repeatedKeywordsInSections)
                {
                    issues.Add(new Issue("Repeated block found: " + n.Keyword + ". Only the first block will be used.", IssueLevels.Warning, n.KeywordLineNum));
                }
                foreach (KeywordFileSectionStorage section in this.Content.OfType<KeywordFileSectionStorage>())
                {
                    section.ValidateSyntax(issues, rootFolder);
                }
            }

            // Raised after the lock is released, whether or not issues were found.
            if (ValidationFinished != null)
            {
                ValidationFinished(this, EventArgs.Empty);
            }
            return issues;
        }

        /// <summary>
        /// Messaged from child FileSections when the definition of something
        /// that defines another changes (eg a BEGINVESSEL_GEOMETRY block is on the top level
        /// so the ConstraintHelper can be updated, and the BM_BMName is updated as well
        /// </summary>
        public void UpdateDefinedItems()
        {
            // Notifications are paused so handlers run once after all sections are added, not once
            // per section.
            ConstraintHelper.PauseNotifications();

            using (WaitToWriteLock())
            {
                foreach (KeywordFileSectionStorage section in Content.OfType<KeywordFileSectionStorage>())
                {
                    DefinedItemsCollection items = section.ImplGatherUserDefinedItems();
                    ConstraintHelper.Add(section.Name, items);
                }
            }

            ConstraintHelper.ResumeNotifications();
        }

        public void SetParentDefineItems(DefinedItemsCollection newDefinedParentItems)
        {
            ConstraintHelper.ParentalDefinedItems = newDefinedParentItems;
        }



        /// <summary>
        /// Adds an element to the File Storage and raises the ContentChanged event
        /// </summary>
        public void AddElement(KeywordStorageBase element)
        {
            // A lone empty line is replaced by the new element rather than kept in front of it.
            if (Content.Count == 1 && Content[0] is KeywordLineStorage && ((KeywordLineStorage)Content[0]).OriginalLine == string.Empty)
            {
                Content[0] = element;
            }
            else
            {
                Content.Add(element);
            }
        }
        /// <summary>
        /// Full merge: sections missing from the other storage are removed, no keywords are listed
        /// for removal, and all sections are considered.
        /// </summary>
        public void Merge(KeywordFileStorage otherFileStorage)
        {
            Merge(otherFileStorage, true, new Dictionary<string, List<string>>(), null);
        }
        /// <summary>
        /// Overwrites current content where possible in this object with the content from the passed
        /// in object
        /// </summary>
        public void Merge(KeywordFileStorage otherFileStorage, bool removeMissingParts, Dictionary<string, List<string>> keywordsToRemove, Dictionary<string, IEnumerable<string>> affectedKeywords = null)
        {
            // The other storage is locked for reading before this one is locked for writing, and
            // both are held for the whole merge.
            using (otherFileStorage.WaitToReadLock())
            {
                using (WaitToWriteLock())
                {
                    // When affectedKeywords is given, only sections whose names are keys in it are
                    // merged, so the lookup at affectedKeywords[fileSection.Name] always finds a
                    // key.
                    foreach (var fileSection in otherFileStorage.Content.OfType<KeywordFileSectionStorage>().Where(e => affectedKeywords == null || affectedKeywords.ContainsKey(e.Name)))
                    {
                        KeywordFileSectionStorage foundSection = FindFirstFileSectionStorage(fileSection.Name);
                        if (foundSection != null)
                        {
                            List<string> keywordsToRemoveInSection = keywordsToRemove.ItemOrDefault<string, List<string>>(foundSection.Name);
                            if (affectedKeywords == null)
                            {
                                // Existing sections are updated in place using this storage's unit
                                // system, not the other storage's.
                                foundSection.ImplUpdateFromRestart(fileSection, _constraintHelper.UnitSystem, removeMissingParts, keywordsToRemoveInSection, null);
                            }
                            else
                            {
                                foundSection.ImplUpdateFromRestart(fileSection, _constraintHelper.UnitSystem, removeMissingParts, keywordsToRemoveInSection, affectedKeywords[fileSection.Name]);
                            }
                        }
                        else
                        {
                            // The other storage's section object itself is added, not a copy, so
                            // both storages then refer to it.
                            AddElement(fileSection);
                        }
                    }

                    if (removeMissingParts)
                    {
                        // ToList takes a snapshot first, so sections can be removed from Content
                        // while the loop runs.
                        foreach (var section in Content.OfType<KeywordFileSectionStorage>().Where(e => affectedKeywords == null || affectedKeywords.ContainsKey(e.Name)).Where(e => otherFileStorage.FindFirstFileSectionStorage(e.Name) == null).ToList())
                        {
                            Content.Remove(section);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given the passed in line number, will recursively iterate through the KeywordStorage
        /// in the given file and return the KeywordStorage that should contain that line number
        /// </summary>
        public KeywordStorage FindKeywordStorageForLine(int lineNumber)
        {
            // The counter starts at 0 and goes up by one per top-level line. Containers receive it
            // by reference, so their own lines continue the same count.
            int currentLine = 0;
            using (WaitToReadLock())
            {
                foreach (var content in _content)
                {
                    if (content is KeywordLineStorage)
                    {
                        currentLine++;
                    }
                    else if (content is KeywordStorageContainer)
                    {
                        KeywordStorage keyword = ((KeywordStorageContainer)content).FindKeywordStorageForLine(lineNumber, ref currentLine);
                        if (keyword != null)
                        {
                            return keyword;
                        }
                    }
                }
            }

            return null;
        }

        public KeywordFileSectionStorage FindKeywordSectionStorageForLine(int lineNumber)
        {
            int currentLine = 0;
            using (WaitToReadLock())
            {
                foreach (var content in _content)
                {
                    if (content is KeywordLineStorage)
                    {
                        currentLine++;
                    }
                    else if (content is KeywordStorageContainer)
                    {
                        KeywordFileSectionStorage section = ((KeywordStorageContainer)content).FindKeywordSectionStorageForLine(lineNumber, ref currentLine);
                        if (section != null)
                        {
                            return section;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a 1-based position. If the storage is not in the tree, the result is the total
        /// number of lines walked, not a sentinel value.
        /// </summary>
        public int FindLineForStorage(KeywordStorageBase storage)
        {
            int linNum = 0;
            using (WaitToReadLock())
            {
                iterateToContainer(storage, this, ref linNum);
            }
            return linNum;
        }

        /// <summary>
        /// Depth-first walk where only line storages and the target itself count as lines. For
        /// example, [line, section{line, X}] gives 3 for X.
        /// </summary>
        private bool iterateToContainer(KeywordStorageBase toFind, IStorageContainer<KeywordStorageBase> toIterate, ref int lineNumber)
        {
            foreach (KeywordStorageBase storage in toIterate.Content)
            {
                if (toFind == storage)
                {
                    lineNumber++;
                    return true;
                }
                else if (storage is KeywordLineStorage)
                {
                    lineNumber++;
                }
                else if ((storage is IStorageContainer<KeywordStorageBase>) && iterateToContainer(toFind, storage as IStorageContainer<KeywordStorageBase>, ref lineNumber))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Must be called after the content tree changes; otherwise GetLineList and
        /// GetMatchedLineList keep returning the old lines.
        /// </summary>
        public void ClearCachedLines()
        {
            _allLines.Clear();
            _matchingLines.Clear();
        }

        public List<KeywordLineStorage> GetLineList()
        {
            // The list is rebuilt only when empty, so a file that yields no lines is walked again
            // on every call.
            if (this._allLines.Count == 0)
            {
                using (WaitToReadLock())
                {
                    foreach (KeywordStorageBase contentElement in Content)
                    {
                        // Each element appends its lines in document order, so a list index
                        // matches the document line order.
                        contentElement.NextPossibleLines(_allLines, false);
                    }
                }

            }
            return _allLines;
        }

        internal List<KeywordLineStorage> GetMatchedLineList()
        {
            if (this._matchingLines.Count == 0)
            {
                using (WaitToReadLock())
                {
                    _matchingLines.AddRange(GetLineList().Where(e => e.Type == SyntaxLineType.Matched));
                }
            }
            return _matchingLines;
        }

        /// <summary>
        /// Retrieves a boolean array that indicates for each line whether it is 
        /// an external line
        /// </summary>
        public bool[] GetExternalLines()
        {
            // Index i matches index i of GetLineList, and so of GetLineByIndex.
            bool[] retVal = null;
            using (WaitToReadLock())
            {
                retVal = GetLineList().Select(e => e.IsExternal).ToArray();
            }
            return retVal;
        }

        public KeywordLineStorage GetLineByIndex(int index)
        {
            List<KeywordLineStorage> lineStorages = GetLineList();
            // Only the upper bound is checked; an index at or past the end gives null.
            if (lineStorages.Count > index)
            {
                return lineStorages[index];
            }
            else
            {
                return null;
            }
        }

        internal void AddExternalFolder(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder)) { return; }
            // Quotes are stripped before the path check, and only paths accepted by IsValidPath
            // are recorded.
            folder = CommonOperations.StripQuotes(folder, true);
            if (CommonOperations.IsValidPath(folder, false))
            {
                ExternalFolders().Add(folder);
            }
        }

        internal void RemoveExternalFolder(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder)) { return; }
            folder = CommonOperations.StripQuotes(folder, true);
            // Unlike adding, no path check is made, so any stripped name is simply removed if
            // present.
            ExternalFolders().Remove(folder);
        }

        internal void AddExternalHydroDataFile(KeywordEntryStorage e)
        {
            // Reference files go to one collection, RestartAndData to both the local-copy and
            // shareable collections, and RestartOnly to local copies; other relationship types are
            // ignored.
            switch (e.EntrySyntax.Relationship)
            {
                case RelationshipTypes.Reference:
                    AddExternalHydroDataFile(this.ReferenceFiles(), e.EvaluatedValue, e.EntrySyntax.AllowDefaultExtension);
                    break;
                case RelationshipTypes.RestartAndData:
                    AddExternalHydroDataFile(this.LocalCopyFiles(), e.EvaluatedValue, e.EntrySyntax.AllowDefaultExtension);
                    AddExternalHydroDataFile(this.ShareableHydroDataFiles(), e.EvaluatedValue, e.EntrySyntax.AllowDefaultExtension);
                    break;
                case RelationshipTypes.RestartOnly:
                    AddExternalHydroDataFile(this.LocalCopyFiles(), e.EvaluatedValue, e.EntrySyntax.AllowDefaultExtension);
                    break;
            }
        }

        internal void RemoveExternalHydroDataFile(KeywordEntryStorage e)
        {
            switch (e.EntrySyntax.Relationship)
            {
                case RelationshipTypes.Reference:
                    RemoveExternalHydroDataFile(this.ReferenceFiles(), e.EvaluatedValue);
                    break;
                case RelationshipTypes.RestartAndData:
                    RemoveExternalHydroDataFile(this.LocalCopyFiles(), e.EvaluatedValue);
                    RemoveExternalHydroDataFile(this.ShareableHydroDataFiles(), e.EvaluatedValue);
                    break;
                case RelationshipTypes.RestartOnly:
                    RemoveExternalHydroDataFile(this.LocalCopyFiles(), e.EvaluatedValue);
                    break;
            }
        }


        #region IStorageContainer<KeywordStorageBase> Members

        /// <summary>
        /// Externally visible collection, manipulate at your (my) own risk
        /// </summary>
        [XmlElement("KeywordStorage", typeof(KeywordStorage))]
        [XmlElement("KeywordFileSectionStorage", typeof(KeywordFileSectionStorage))]
        [XmlElement("KeywordLineStorage", typeof(KeywordLineStorage))]
        public ObservableStorageCollection<KeywordStorageBase> Content
        {
            get { return _content; }
            // The setter refills the existing collection instead of replacing it, so the
            // collection object stays the same.
            set { SetContent(value); }
        }

        /// <summary>
        /// Returns true if Content doesn't contain details.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            // True when Content is null or has no elements.
            get { return Content == null || Content.Count == 0; }
        }


        #endregion

        /// <summary>
        /// Line caches are not cleared here; call ClearCachedLines afterwards. A null newContent
        /// leaves the storage empty.
        /// </summary>
        public void SetContent(IEnumerable<KeywordStorageBase> newContent)
        {
            using (WaitToWriteLock())
            {
                _content.Clear();
                if (newContent != null)
                {
                    _content.AddRange(newContent);
                }
            }
        }

        public IDisposable WaitToReadLock()
        {
            return _contentAccessLock.WaitToRead();
        }

        public IDisposable WaitToWriteLock()
        {
            return _contentAccessLock.WaitToWrite();
        }

        /// <summary>
        /// The first registration of a file wins. Adding "a.dat" with true and then "A.DAT" with
        /// false keeps true.
        /// </summary>
        private void AddExternalHydroDataFile(Dictionary<string, bool> dictionary, string filename, bool addCtrAndLog)
        {
            if (string.IsNullOrWhiteSpace(filename)) { return; }

            filename = CommonOperations.StripQuotes(filename, true);

            if (CommonOperations.IsValidPath(filename, false) && !dictionary.ContainsKey(filename))
            {
                dictionary[filename] = addCtrAndLog;
            }
        }

        /// <summary>
        /// Removal uses the same quote-stripping and case-insensitive matching as adding, so any
        /// casing of the name removes the entry.
        /// </summary>
        private void RemoveExternalHydroDataFile(Dictionary<string, bool> dictionary, string filename)
        {
            if (string.IsNullOrWhiteSpace(filename)) { return; }
            filename = CommonOperations.StripQuotes(filename, true);
            dictionary.Remove(filename);
        }
    }
}
