using System;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.MathsParser;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// A keyword file entry of any kind based on the syntax provided.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class KeywordEntryStorage : StorageContentBase<KeywordFileStorage>, ISynchronizable
    {
        #region Variables
        private bool _isEvaluated = false;
        private string _asStringFull = null;
        private string _asStringTrimmed = null;
        private string _value = null;
        private string _evaluatedValue = null;
        private string _leadingNonValue = null;

        /// <summary>
        /// Status values for a derived parsed value
        /// </summary>
        private enum ParsedValueStatus
        {
            /// <summary>
            /// Parse result is unknown, status must be determined.
            /// </summary>
            unknown,

            /// <summary>
            /// The derived value was a successfully parsed value.
            /// </summary>
            available,

            /// <summary>
            /// An attempt to parse resulted in a failure.
            /// </summary>
            unavailable
        };

        /// <summary>
        /// The int and float caches each keep a status, so a failed parse is remembered as
        /// unavailable and not retried until the evaluated value changes.
        /// </summary>
        private int _evaluatedValueAsInt = 0;
        private ParsedValueStatus _evaluatedValueAsIntStatus;
        private float _evaluatedValueAsFloat = 0.0F;
        private ParsedValueStatus _evaluatedValueAsFloatStatus;
        #endregion


        string _parentSectionName;
        bool _constraintIsEquation;

        #region Construction
        public KeywordEntryStorage()
        {
        }

        /// <summary>
        /// Constructor that creates a value-less storage object based on syntax.
        /// </summary>
        /// <param name="syntax">Syntax object that governs type of entry.</param>
        /// <param name="ignoreListTag">True to ignore tag when parsing. Normally true, except for list entries, since tag is the first list member and needs to be parsed.</param>
        public KeywordEntryStorage(KeywordEntrySyntax syntax, bool ignoreListTag, Units.UnitSystem unitSystem)
            : this(syntax, ignoreListTag, null, unitSystem)
        { }

        /// <summary>
        /// Constructor that creates a value-less storage object based on syntax, with an attached parent, needed for entries that reference files.
        /// </summary>
        /// <param name="syntax">Syntax object that governs type of entry.</param>
        /// <param name="ignoreListTag">True to ignore tag when parsing. Normally true, except for list entries, since tag is the first list member and needs to be parsed.</param>
        /// <param name="parent">Parent storage container, should be a keyword file.</param>
        public KeywordEntryStorage(KeywordEntrySyntax syntax, bool ignoreListTag, IStorageContainer parent, Units.UnitSystem unitSystem)
        {
            Parent = parent;
            UnitSystem = unitSystem;

            _value = String.Empty;
            _evaluatedValue = String.Empty;

            // A new entry starts as unavailable, so its numeric accessors return null without
            // parsing the empty value.
            _evaluatedValueAsIntStatus = ParsedValueStatus.unavailable;
            _evaluatedValueAsFloatStatus = ParsedValueStatus.unavailable;

            IsValid = true;
            EntrySyntax = syntax;
            // A mandatory tag-only entry counts as already having its tag, since the tag is the
            // whole entry.
            IsTagPresent = EntrySyntax.TagOnly && !EntrySyntax.Optional;
            // The tag is skipped only for non-tag-only list entries that have a tag and when the
            // caller asks; for example, a list whose tag is also its first element.
            IgnoreTag = ignoreListTag && EntrySyntax.List && (EntrySyntax.Tag != null) && (!EntrySyntax.TagOnly);
        }

        /// <summary>
        /// Constructor that parses a line and tries to fit it into the provided syntax.
        /// </summary>
        /// <param name="line">Line to parse</param>
        /// <param name="syntax">Syntax object that governs type of entry.</param>
        /// <param name="ignoreListTag">True to ignore tag when parsing. Normally true, except for list entries, since tag is the first list member and needs to be parsed.</param>
        public KeywordEntryStorage(string value, KeywordEntrySyntax syntax, bool ignoreListTag, Units.UnitSystem unitSystem)
            : this(syntax, ignoreListTag, unitSystem)
        {
            // NOTE: This is not a valid way to create a new keyword storage entry.
            // Entries must always be created from the syntax model.
            // This is for serialiation support only.
            if (value == null)
            {
                // A null value leaves the entry value-less with empty strings from the chained
                // constructor.
                return;
            }

            value = value.Trim();
            // Parse tag
            if (EntrySyntax.Tag != null && !IgnoreTag)
            {
                // A tag-only entry needs an exact, case-sensitive match on the whole value, while
                // other entries need only a case-insensitive prefix match.
                IsTagPresent = EntrySyntax.TagOnly && value.Equals(Tag) ||
                               !EntrySyntax.TagOnly && value.StartsWith(EntrySyntax.Tag, StringComparison.OrdinalIgnoreCase);

                if (IsTagPresent)
                {
                    // Strips the tag by length, so the stored value never repeats the tag even if
                    // its case differed in the file.
                    value = value.Remove(0, EntrySyntax.Tag.Length);

                    // Capture any white space between the tag and the value
                    int IndexOfStrippedValue = value.IndexOf(value.Trim());

                    if (IndexOfStrippedValue > 0)
                    {
                        // The whitespace between tag and value is kept so the line can be written
                        // back with its spacing unchanged.
                        PostTagNonValue = value.Substring(0, IndexOfStrippedValue);
                        value = value.Trim();
                    }
                }
            }

            // Find value if it's not only a tag
            Value = value;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="keywordToCopy">Keyword storage entry to copy from.</param>
        public KeywordEntryStorage(KeywordEntryStorage entry, IStorageContainer parent, bool convertToBase)
        {
            Parent = parent;
            UnitSystem = convertToBase ? Units.UnitSystem.Base : entry.UnitSystem;
            IsTagPresent = entry.IsTagPresent;
            EntrySyntax = entry.EntrySyntax;

            if (convertToBase)
            {
                // Convert value to base unit, if applicable
                if ((entry.EvaluatedValueAsFloat != null) && (StorageConstraintHelper.MappableUnitRe.IsMatch(entry.Value)))
                {
                    // Only values carrying a unit override are rewritten as their evaluated float,
                    // which is already in base units.
                    this.Value = BRANELORNumberToStringHandler.ToStringStandard((float)(entry.EvaluatedValueAsFloat));
                }
                else if ((entry.EntrySyntax.Name == KeywordConstants.KEYWORD_ENTRYNAME_LENGTHSCALE) &&
                         (entry.TopContainer != null) &&
                         (entry.Parent is KeywordLineStorage) &&
                         (KeywordFileStorage.IsListParameter(entry.Value)) &&
                         (((KeywordLineStorage)entry.Parent).GetEntryValue(KeywordConstants.KEYWORD_ENTRYNAME_PBUTYPE, out var pbuType, out _)))
                {
                    // Rebuilds a length-scale list item by item, replacing each named parameter
                    // with its evaluated string when one is defined, and keeping the literal value
                    // otherwise.
                    StringBuilder newValue = new StringBuilder();
                    var innerParamList = KeywordFileStorage.ResolveListParameter(pbuType, entry.Value);
                    foreach (var innerParam in innerParamList)
                    {
                        if (newValue.Length > 0)
                        {
                            newValue.Append(KeywordConstants.KEYWORD_ENTRY_SEPARATOR);
                        }
                        var paramType = innerParam.Item1;
                        var prefixString = innerParam.Item2;
                        var paramValue = innerParam.Item3;

                        if (prefixString.Length > 0)
                        {
                            newValue.Append(String.Format(KeywordConstants.KEYWORD_GROUP_LIST_ELEMENT_DELIMITER, prefixString));
                        }

                        if (entry.TopContainer.EvaluatedParameters.ContainsKey(paramType))
                        {
                            paramValue = ((KeywordFileStorage)entry.TopContainer).EvaluatedParameters[paramType].StringValue;
                        }

                        newValue.Append(paramValue);
                    }
                    Value = String.Format(KeywordConstants.KEYWORD_GROUP_LIST, newValue.ToString());
                }
            }

            // Copy value directly, not through property, to avoid triggering events and premature evaluation
            if (_value == null)
            {
                // _value is still null here only if no conversion branch set Value, so a converted
                // value is not overwritten by the source value.
                _value = entry.Value;
                _evaluatedValue = entry.EvaluatedValue;
                _evaluatedValueAsInt = entry._evaluatedValueAsInt;
                _evaluatedValueAsIntStatus = entry._evaluatedValueAsIntStatus;
                _evaluatedValueAsFloat = entry._evaluatedValueAsFloat;
                _evaluatedValueAsFloatStatus = entry._evaluatedValueAsFloatStatus;
            }

            IgnoreTag = entry.IgnoreTag;

            LeadingNonValue = entry.LeadingNonValue;
            PostTagNonValue = entry.PostTagNonValue;

            IsValid = entry.IsValid;

            if (entry.Issue != null)
            {
                Issue = new Issue(entry.Issue);
            }
        }
        #endregion

        #region XML Serialized members
        /// <summary>
        /// Parsed keyword entry value.
        /// </summary>
        [XmlAttribute]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (SetValue(value))
                {
                    Evaluate();
                    EvaluateConstraints();
                }
            }
        }

        /// <summary>
        /// Evaluated keyword entry value. Updated through the Evaluate method.
        /// </summary>
        [XmlAttribute]
        public string EvaluatedValue
        {
            get
            {
                return _evaluatedValue;
            }
            set
            {
                // Re-registration happens only on a change, so the top container never holds a
                // stale or empty file reference for this entry.
                if (_evaluatedValue != value)
                {
                    if (IsFileReference && (TopContainer != null))
                    {
                        // Remove this, since it's no longer a valid reference
                        TopContainer.RemoveExternalHydroDataFile(this);
                    }

                    _evaluatedValue = value;
                    // The numeric caches are reset to unknown, so the next read parses the new
                    // evaluated value.
                    _evaluatedValueAsIntStatus = ParsedValueStatus.unknown;
                    _evaluatedValueAsFloatStatus = ParsedValueStatus.unknown;

                    // An empty or whitespace value is unregistered but never registered again.
                    if (IsFileReference && (TopContainer != null) && (!String.IsNullOrWhiteSpace(_evaluatedValue)))
                    {
                        // Add this, since it's now a valid reference
                        TopContainer.AddExternalHydroDataFile(this);
                    }

                    SendEvent(EvaluatedValueChanged);
                }
            }
        }

        /// <summary>
        /// Evaluated keyword entry value as an integer. Updated through the Evaluate method.
        /// </summary>
        [XmlIgnore]
        public Int32? EvaluatedValueAsInt
        {
            get
            {
                if (_evaluatedValueAsIntStatus == ParsedValueStatus.unavailable)
                {
                    return null;
                }

                if (_evaluatedValueAsIntStatus == ParsedValueStatus.available)
                {
                    return _evaluatedValueAsInt;
                }

                // The result is cached whether parsing succeeds or fails; for example, "12" is
                // stored as 12, and "1.5" is marked unavailable and returns null.
                if (Int32.TryParse(EvaluatedValue, out var val))
                {
                    _evaluatedValueAsInt = val;
                    _evaluatedValueAsIntStatus = ParsedValueStatus.available;
                    return _evaluatedValueAsInt;
                }

                _evaluatedValueAsIntStatus = ParsedValueStatus.unavailable;
                return null;
            }
        }

        /// <summary>
        /// Evaluated keyword entry value as a float. Updated through the Evaluate method.
        /// </summary>
        [XmlIgnore]
        public float? EvaluatedValueAsFloat
        {
            get
            {
                if (_evaluatedValueAsFloatStatus == ParsedValueStatus.unavailable)
                {
                    return null;
                }

                if (_evaluatedValueAsFloatStatus == ParsedValueStatus.available)
                {
                    return _evaluatedValueAsFloat;
                }

                if (Util.BRANELORFloatParser.TryParse(EvaluatedValue, out var val))
                {
                    _evaluatedValueAsFloat = val;
                    _evaluatedValueAsFloatStatus = ParsedValueStatus.available;
                    return _evaluatedValueAsFloat;
                }

                _evaluatedValueAsFloatStatus = ParsedValueStatus.unavailable;
                return null;
            }
        }

        /// <summary>
        /// True if tag is irrelevant from a data standpoint, typically because it already has been captured at another level (such as the tag of a list being also the first element of the list).
        /// </summary>
        [XmlAttribute]
        public bool IgnoreTag { get; set; }

        /// <summary>
        /// Any non-value characters that appears prior to the keyword or list.
        /// Most often used to capture the comma that separates entries in a list all in one line, so that this entry may have an "empty" tag, and no tag of it's own.
        /// </summary>
        [XmlAttribute]
        public string LeadingNonValue
        {
            get
            {
                return _leadingNonValue;
            }

            set
            {
                if (_leadingNonValue != value)
                {
                    _leadingNonValue = value;
                    // Only the full string is invalidated, because the trimmed form does not
                    // include the leading text.
                    _asStringFull = null;
                }
            }
        }

        /// <summary>
        /// Any non-value character(s) that follow a keyword or list, as found in original file. 
        /// Used primarily for keeping spaces intact between tags and values in list.
        /// </summary>
        [XmlAttribute]
        public string PostTagNonValue { get; set; }

        /// <summary>
        /// The keyword syntax element that describes the syntax of this entry.
        /// </summary>
        [XmlElement("KeywordEntrySyntax")]
        public KeywordEntrySyntax EntrySyntax { get; set; }

        /// <summary>
        /// Keyword syntax issue found while computing the syntax, or null if no issue was found.
        /// </summary>
        [XmlElement("SyntaxIssue")]
        public Issue Issue { get; set; }

        /// <summary>
        /// True if a syntax issue was found.
        /// </summary>
        [XmlIgnore]
        public bool HasIssue { get { return this.Issue != null; } }

        /// <summary>
        /// True if the value of the keyword is valid according to the constraint IsValid predicate.
        /// </summary>
        [XmlAttribute]
        public bool IsValid { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// True if this entry can be left out according to the syntax, otherwise false.
        /// </summary>
        public bool IsOptional { get { return EntrySyntax.Optional; } }

        /// <summary>
        /// True if this entry should contain a tag.
        /// </summary>
        public bool IsTagPresent { get; set; }

        /// <summary>
        /// True if the <see cref="EntrySyntaxConstraint"/> evaluated to an arithmetic equation, False otherwise. Relevant only after a call to <see cref="Evaluate"/>.
        /// </summary>
        public bool IsEquation
        {
            get
            {
                return _constraintIsEquation;
            }
        }
        private void SetIsEquation(bool value)
        {
            _constraintIsEquation = value;
        }

        /// <summary>
        /// Tag this entry should be preceded with, if applicable. Used solely by reporting functions.
        /// </summary>
        public string Tag { get { return EntrySyntax.Tag; } }

        /// <summary>
        /// True if only a tag should be present in this entry. If false, both tag and value will be present normally.
        /// </summary>
        public bool IsTagOnly { get { return EntrySyntax.TagOnly; } }
        
        private bool _isAutoSettingUnitState = false;
        internal bool IsAutoSettingUnitState()
        {
            return _isAutoSettingUnitState;
        }

        internal void SetAsAutoSettingUnitState(bool value)
        {
            _isAutoSettingUnitState = value;
        }

        /// <summary>
        /// True if this entry refers to another file.
        /// </summary>
        public bool IsFileReference
        {
            get
            {
                return (EntrySyntax.Relationship != RelationshipTypes.None);
            }
        }

        /// <summary>
        /// Unit system this entry stores its values in.
        /// </summary>
        public Units.UnitSystem UnitSystem { get; }
        #endregion

        #region Events

        /// <summary>
        /// Raised after value of this entry is changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Raised after evaluated value of this entry is changed.
        /// </summary>
        public event EventHandler EvaluatedValueChanged;

        #endregion

        #region Methods
        /// <summary>
        /// Gets this instance as a string, trimmed of any leading and trailing non-value characters.
        /// </summary>
        /// <returns>A trimmed of entry as a string.</returns>
        public string ToStringTrimmed()
        {
            if (Value == null)
            {
                return KeywordConstants.KEYWORD_LINE_MARKER;
            }

            if (_asStringTrimmed == null)
            {
                if ((EntrySyntax.Tag != null) && 
                    (IgnoreTag == false) &&
                    (IsTagPresent))
                {
                    // The tag is written for a tag-only entry only when it has no value; for other
                    // entries, it is written when there is a value or when the entry is not
                    // optional.
                    if (((EntrySyntax.TagOnly) && (Value.Length == 0)) ||
                        ((EntrySyntax.TagOnly == false) && ((Value.Length > 0) || (!EntrySyntax.Optional))))
                    {
                        // The casing of the tag as written in the original line is preferred, so
                        // output matches the file's own casing.
                        string radChecklistUnit = TryToGetCaseSensitiveRadchecklistUnitFromLine();
                        if (radChecklistUnit != null)
                        {
                            _asStringTrimmed += radChecklistUnit;
                        }
                        else
                        {
                            _asStringTrimmed += EntrySyntax.Tag;
                        }
                        
                        if (PostTagNonValue != null)
                        {
                            _asStringTrimmed += PostTagNonValue;
                        }
                    }
                }

                _asStringTrimmed += Value;
            }

            return _asStringTrimmed;
        }

        /// <summary>
        /// Uses syntax member EntrySyntaxConstraint to evaluate this instance.
        /// </summary>
        internal void Evaluate()
        {
            var result = Value;
            string issue = null;

            _isEvaluated = true;
            SetIsEquation(false);

            // Without a live, non-temporary top container with parameters, the raw value is used
            // as the evaluated value, and the issue and validity are left as they were.
            if (EntrySyntax.TagOnly || TopContainer == null || TopContainer.IsTemporary || TopContainer.EvaluatedParameters == null || Value == null)
            {
                EvaluatedValue = Value;
                return;
            }

            bool isValid;
            bool isEquation;
            // _isEvaluated is overwritten by the helper, so a failed evaluation also blocks
            // EvaluateConstraints.
            result = StorageConstraintHelper.EvaluateCommon(Value, TopContainer.EvaluatedParameters, UnitSystem, EntrySyntax.DimensionSpecified ? EntrySyntax.Dimension : KeywordEntrySyntaxDimension.None, out isValid, out _isEvaluated, out issue, out isEquation);

            IsValid = isValid;
            SetIsEquation(isEquation);

            // Create an issue if there was an error, or remove any existing issue
            if (!String.IsNullOrWhiteSpace(issue))
            {
                // A message on a valid value is reported as Info, and a message on an invalid
                // value as Error.
                Issue = new Issue(issue, IsValid ? IssueLevels.Info : IssueLevels.Error, TopContainer.FindLineForStorage(this.GetParent<KeywordLineStorage>()));
            }
            else
            {
                Issue = null;
            }

            EvaluatedValue = result;
        }

        /// <summary>
        /// Uses syntax member EntrySyntaxConstraint to evaluate constraints, and updates possible issues.
        /// </summary>
        internal void EvaluateConstraints()
        {
            // Constraints are checked only after a successful evaluation in a loaded file.
            if ((TopContainer == null) || (TopContainer.IsTemporary) || (_isEvaluated == false))
            {
                // Only validate after having validated syntax
                return;
            }

            IsValid = true;
            List<string> errorMessages = new List<string>();

            if (TopContainer.ConstraintHelper != null)
            {
                if (IsAutoSettingUnitState())
                {
                    // Each failure sets validity from HasVariations, so a file with variations
                    // keeps its entries valid despite the message.
                    IsValid = TopContainer.HasVariations;
                    errorMessages.Add("Has units override.");
                }

                if (EntrySyntax.HasConstraint && !EntrySyntax.TagOnly)
                {
                    if (String.IsNullOrEmpty(EvaluatedValue))
                    {
                        // No data in field where a constraint exists
                        if (!EntrySyntax.Optional)
                        {
                            IsValid = TopContainer.HasVariations;
                            errorMessages.Add(String.Format("Required constraint {0} wasn't filled in.", EntrySyntax.Description));
                        }
                    }
                    else if (!(EntrySyntax.Constraint.Validate(_parentSectionName, this, TopContainer.ConstraintHelper)))
                    {
                        IsValid = TopContainer.HasVariations;
                        errorMessages.Add(String.Format("Entry didn't pass custom constraint for this parameter, \"{0}\".", EntrySyntax.Constraint.Description));
                    }
                }

                if ((EntrySyntax.Tag != null) && (Parent != null))
                {
                    var parentLine = Parent as KeywordLineStorage;
                    if ((parentLine != null) && (parentLine.OriginalLine != null))
                    {
                        // The tag check uses the original line text, so an entry passes only if
                        // its tag appeared there, unless it is optional and empty.
                        if (!((EntrySyntax.Optional && String.IsNullOrEmpty(Value)) || (parentLine.OriginalLine.Contains(EntrySyntax.Tag))))
                        {
                            IsValid = TopContainer.HasVariations;
                            errorMessages.Add(String.Format("Entry must contain a tag of \"{0}\".", EntrySyntax.Tag));
                        }
                    }
                }
            }

            if (errorMessages.Count == 0)
            {
                Issue = null;
            }
            else
            {
                StringBuilder message = new StringBuilder();
                foreach (var msg in errorMessages)
                {
                    message.Append(msg);
                    message.Append(' ');
                }

                // Messages are joined with single spaces, and the trailing space is trimmed.
                Issue = new Issue(message.ToString().TrimEnd(), IsValid ? IssueLevels.Info : IssueLevels.Error, TopContainer.FindLineForStorage(this.GetParent<KeywordLineStorage>()));
            }
        }

        /// <summary>
        /// Return hash code of Value.
        /// </summary>
        /// <returns>Hash code of Value.</returns>
        internal int ComputeHashCode()
        {
            // Throws when Value is null.
            return Value.GetHashCode();
        }
        
        /// <summary>
        /// Gets this instance as a string.
        /// </summary>
        /// <returns>An entry as a string.</returns>
        public override string ToString()
        {
            if (Value == null)
            {
                return KeywordConstants.KEYWORD_LINE_MARKER;
            }

            if (_asStringFull == null)
            {
                if (LeadingNonValue != null)
                {
                    _asStringFull = LeadingNonValue;
                }
                else
                {
                    bool usePrefix = EntrySyntax.FirstInLine;
                    var lineParent = this.GetParent<KeywordLineStorage>();
                    if (usePrefix && EntrySyntax.List && (lineParent != null))
                    {
                        // For a list entry, only the first entry of the line takes the line marker
                        // prefix; the rest take the separator.
                        usePrefix = (lineParent.Content[0] == this);
                    }

                    if (usePrefix)
                    {
                        _asStringFull = KeywordConstants.KEYWORD_LINE_MARKER + KeywordConstants.KEYWORD_BLANK;
                    }
                    else
                    {
                        _asStringFull = KeywordConstants.KEYWORD_ENTRY_SEPARATOR;
                    }
                }

                _asStringFull += ToStringTrimmed();
            }

            return _asStringFull;
        }

        /// <summary>
        /// Return hash code of string matching this instance.
        /// </summary>
        /// <returns>Hash code of string matching this instance.</returns>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Compare to other entry, and decide whether they have the same syntax or not.
        /// Metadata isn't considered part of the entry, only the syntax element is used to identify it.
        /// </summary>
        /// <param name="other">Keyword entry to compare to.</param>
        /// <returns>True if the entries have the same syntax, false otherwise.</returns>
        internal bool MatchesSyntax(KeywordEntryStorage other)
        {
            // Compares by reference, so two equal but distinct syntax objects do not match.
            return EntrySyntax == other.EntrySyntax;
        }

        /// <summary>
        /// Set by the line when a definition that this entry feeds is defined more than once.
        /// </summary>
        internal bool DependentEntryHasIssue { get; set; }

        private const string DependentEntryIssueMessage = "The value this entry defines is already defined.";

        /// <summary>
        /// Reports the issue of a flagged entry, and clears that issue once the flag is gone.
        /// </summary>
        internal void CheckForIssuesWithRequiredEntries()
        {
            if (DependentEntryHasIssue)
            {
                IsValid = false;
                Issue = new Issue(DependentEntryIssueMessage, IssueLevels.Error, TopContainer == null ? 0 : TopContainer.FindLineForStorage(this.GetParent<KeywordLineStorage>()));
            }
            else if (Issue != null && Issue.Description == DependentEntryIssueMessage)
            {
                IsValid = true;
                Issue = null;
            }
        }

        internal void MergeDataFrom(KeywordEntryStorage unconditionedEntry)
        {
            // SetValue skips Evaluate and constraint checks; the evaluated value and validity are
            // copied from the source instead.
            SetValue(unconditionedEntry.Value);
            IsTagPresent = unconditionedEntry.IsTagPresent;
            EvaluatedValue = unconditionedEntry.EvaluatedValue;
            IgnoreTag = unconditionedEntry.IgnoreTag;
            IsValid = unconditionedEntry.IsValid;
            if (unconditionedEntry.Issue != null)
            {
                Issue = new Issue(unconditionedEntry.Issue);
            }
            if (unconditionedEntry.LeadingNonValue != null)
            {
                LeadingNonValue = unconditionedEntry.LeadingNonValue;
            }
            if (unconditionedEntry.PostTagNonValue != null)
            {
                PostTagNonValue = unconditionedEntry.PostTagNonValue;
            }
        }
        #endregion

        #region Base class overrides
        /// <summary>
        /// Checks whether parent is a KeywordLineStorage.
        /// </summary>
        /// <param name="value">Potential parent to check.</param>
        /// <returns>True if it's a KeywordLineStorage, false otherwise.</returns>
        protected override bool IsValidParent(IStorageContainer value)
        {
            return value is KeywordLineStorage;
        }

        /// <summary>
        /// Moves the file reference registration from the old top container to the new one.
        /// </summary>
        /// <param name="value">New top container.</param>
        protected override void OnTopContainerChanging(KeywordFileStorage value)
        {
            if (IsFileReference)
            {
                // Remove reference from old file storage
                if (TopContainer != null)
                {
                    // Unregisters from the old container first, so a reference is never counted in
                    // both files.
                    TopContainer.RemoveExternalHydroDataFile(this);
                }

                // Add this reference to new file storage
                if ((value != null) && (!String.IsNullOrWhiteSpace(EvaluatedValue)))
                {
                    value.AddExternalHydroDataFile(this);
                }
            }
        }

        protected override void OnTopContainerChanged()
        {
            var parentSection = this.GetParent<KeywordFileSectionStorage>();
            if (parentSection != null)
            {
                _parentSectionName = parentSection.Name;
            }
        }

        internal override void UpdateTopContainer()
        {
            if (Parent == null)
            {
                TopContainer = null;
                return;
            }

            var parentLine = this.GetParent<KeywordLineStorage>();
            // Assumes any non-null parent is a KeywordLineStorage; otherwise parentLine is null
            // and this throws.
            TopContainer = parentLine.TopContainer;
        }

        /// <summary>
        /// Set value and send status events if it changed.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <returns>True if it changed, false otherwise.</returns>
        bool SetValue(string value)
        {
            if (_value != value)
            {
                _value = value;
                _asStringFull = null;
                // Both cached string forms are cleared, so the next ToString call rebuilds them
                // from the new value.
                _asStringTrimmed = null;

                _evaluatedValueAsIntStatus = ParsedValueStatus.unknown;
                _evaluatedValueAsFloatStatus = ParsedValueStatus.unknown;

                SendEvent(ValueChanged);
                return true;
            }

            return false;
        }

        string TryToGetCaseSensitiveRadchecklistUnitFromLine()
        {
            if (EntrySyntax.Tag == null ||
                EntrySyntax.Tag.Length < 1 ||
                Parent == null ||
                !(Parent is KeywordLineStorage))
            {
                return null;
            }

            KeywordLineStorage parentLine = Parent as KeywordLineStorage;
            if (parentLine.OriginalLine == null ||
                parentLine.OriginalLine.Length < 1)
            {
                return null;
            }
            
            // Case-insensitive search, so the substring returned keeps the casing used in the
            // original line.
            int tagIndex = parentLine.OriginalLine.IndexOf(EntrySyntax.Tag, 0, StringComparison.OrdinalIgnoreCase);
            if (tagIndex == -1)
            {
                return null;
            }

            return parentLine.OriginalLine.Substring(tagIndex, EntrySyntax.Tag.Length);
        }
        #endregion
    }
}
