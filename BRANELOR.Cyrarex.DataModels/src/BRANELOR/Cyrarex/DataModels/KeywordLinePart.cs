/*
 * Describes one piece of a keyword line and builds those pieces from entry storage. GetLineParts
 * turns an entry into a single part or, for a list parameter entry, into one contiguous part per
 * resolved option. The private constructor works out content, tag, value and equation positions by
 * searching the raw text. ParameterReferences and StringLiterals are computed on first read and
 * cached, and ParameterReferences relies on StringLiterals to skip names that sit inside quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.MathsParser;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// One piece of a keyword line, with all positions counted in characters: Offset is from the
    /// start of the line, while tag, value, content and equation offsets are relative to
    /// RawContent.
    /// </summary>
    public class KeywordLinePart
    {
        /// <summary>
        /// An evaluated parameter name found in a part's text, with its position and an optional
        /// suffix.
        /// </summary>
        public class ParameterReference
        {
            private readonly int m_offset;
            private readonly string m_name;
            private readonly string m_listParamSuffix;

            public ParameterReference(string name, int offset, string listParamSuffix = null)
            {
                m_name = name;
                m_offset = offset;
                m_listParamSuffix = listParamSuffix;
            }

            /// <summary>
            /// Position of the name within the part's RawContent, not within the whole line.
            /// </summary>
            public int InPartOffset => m_offset;

            public string Name => m_name;

            /// <summary>
            /// The length comes from the stored name, which is the parameter key and not the text
            /// as written in the line.
            /// </summary>
            public int Length => Name.Length;

            /// <summary>
            /// The shown code builds references without a suffix, so for them this is null.
            /// </summary>
            public string ListParamSuffix => m_listParamSuffix;
        }

        /// <summary>
        /// Both caches stay null until their properties are first read; m_storageFile supplies the
        /// evaluated parameters that are searched for.
        /// </summary>
        private ParameterReference[] m_parameterReferences;
        private KeywordFileStorage m_storageFile;
        private List<Tuple<int, int>> m_stringLiterals;

        private readonly string m_issue;
        private readonly string m_description;
        private readonly string m_rawContent;
        private readonly string m_value;
        private readonly string m_evaluatedValue;
        private readonly UnitsDescription m_units;
        private readonly string m_constraint;
        private readonly int m_offset;
        private readonly int m_endOffset;
        private readonly int m_contentOffset;
        private readonly int m_contentLength;
        private readonly int m_partLength;
        private readonly int m_tagOffset;
        private readonly int m_tagLength;
        private readonly int m_tagValueOffset;
        /// <summary>
        /// Both equation fields are -1 for parts that are not equations.
        /// </summary>
        private readonly int m_equationContentOffset;
        private readonly int m_equationContentLength;
        private readonly bool m_isValid;
        private readonly bool m_isOptional;
        private readonly bool m_tagDefined;
        private readonly bool m_isEquation;
        private readonly bool m_isListSubParameter;
        private readonly bool m_isParameterName;
        private readonly bool m_isListParameter;
        /// <summary>
        /// rawContent, contentWithoutComment and value must be non-null, because their Length,
        /// IndexOf or Trim are used directly. Every search here takes the first match in the raw
        /// text.
        /// </summary>
        private KeywordLinePart(KeywordFileStorage storageFile, int offset, string rawContent, string contentWithoutComment, string tag, string value, string evaluatedValue, UnitsDescription units, string description, string constraint, string issue, bool isEquation, bool isListSubParameter, bool isParameterName, bool isListParameter, bool isOptional, bool isValid)
        {
            m_storageFile = storageFile;
            m_offset = offset;
            m_rawContent = rawContent;
            m_description = description;
            m_issue = issue;
            m_isValid = isValid;
            m_isOptional = isOptional;
            m_value = value;
            m_evaluatedValue = evaluatedValue;
            m_units = units;
            m_constraint = constraint;
            m_partLength = rawContent.Length;
            // EndOffset is Offset plus Length, one past the last character; a part at 4 with
            // length 3 ends at 7.
            m_endOffset = Offset + Length;
            // IndexOf gives -1 when the trimmed content does not appear in the raw text.
            m_contentOffset = rawContent.IndexOf(contentWithoutComment);
            m_contentLength = contentWithoutComment.Length;
            m_isListSubParameter = isListSubParameter;
            m_isParameterName = isParameterName;
            m_isListParameter = isListParameter;
            if (isEquation)
            {
                m_isEquation = true;
                // Equation content lies between the first '[' and the last ']'; for "x=[a+b]" that
                // is offset 3, length 3.
                m_equationContentOffset = rawContent.IndexOf('[') + 1;
                m_equationContentLength = rawContent.LastIndexOf(']') - EquationContentOffset;
            }
            else
            {
                m_isEquation = false;
                m_equationContentOffset = -1;
                m_equationContentLength = -1;
            }

            // A null, empty or whitespace tag counts as no tag: TagOffset is -1 and TagLength is
            // 0.
            if (string.IsNullOrWhiteSpace(tag))
            {
                m_tagDefined = false;
                m_tagOffset = -1;
                m_tagLength = 0;
            }
            else
            {
                m_tagDefined = true;
                // TagDefined stays true even if the tag text is not found in rawContent. In that
                // case TagOffset is -1 and HasTag reports false.
                m_tagOffset = rawContent.IndexOf(tag);
                m_tagLength = tag.Length;
            }
            // The value search starts after the tag so that a value spelled like the tag is not
            // matched on it. For "KEY=KEY" the tag is at 0 with length 3, and the search from 3
            // puts the value at 4.
            if (HasTag)
                m_tagValueOffset = rawContent.IndexOf(Value.Trim(), TagOffset + TagLength);
            else
                m_tagValueOffset = rawContent.IndexOf(Value.Trim());
        }
        public string Issue
        {
            get { return m_issue; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public string RawContent
        {
            get { return m_rawContent; }
        }

        public string Value
        {
            get { return m_value; }
        }

        public string EvaluatedValue
        {
            get { return m_evaluatedValue; }
        }

        public UnitsDescription Units
        {
            get { return m_units; }
        }

        public string Constraint
        {
            get { return m_constraint; }
        }

        /// <summary>
        /// Counted from the start of the whole line, unlike the other offsets, which are relative
        /// to RawContent.
        /// </summary>
        public int Offset
        {
            get { return m_offset; }
        }

        public int EndOffset
        {
            get { return m_endOffset; }
        }

        public int ContentOffset
        {
            get { return m_contentOffset; }
        }

        public int ContentLength
        {
            get { return m_contentLength; }
        }

        public int Length
        {
            get { return m_partLength; }
        }

        public int TagOffset
        {
            get { return m_tagOffset; }
        }

        public int TagLength
        {
            get { return m_tagLength; }
        }

        /// <summary>
        /// Relative to RawContent, and -1 when the trimmed value text is not found.
        /// </summary>
        public int ValueOffset
        {
            get { return m_tagValueOffset; }
        }

        public int EquationContentOffset
        {
            get { return m_equationContentOffset; }
        }

        public int EquationContentLength
        {
            get { return m_equationContentLength; }
        }

        /// <summary>
        /// Built once on first read and cached. Each evaluated parameter name is searched
        /// case-insensitively from the value onwards, and matches that fall inside a quoted string
        /// literal are skipped.
        /// </summary>
        public ParameterReference[] ParameterReferences
        {
            get
            {
                // Once built, the array is reused, even if it is empty because there is no storage
                // file.
                if (m_parameterReferences == null)
                {
                    var parameterReferences = new List<ParameterReference>();
                    if (m_storageFile != null)
                    {
                        foreach (var paramKeyPair in m_storageFile.EvaluatedParameters)
                        {
                            // An empty key is skipped because searching for it would keep matching
                            // at the same position: advancing by a zero length never moves past
                            // it.
                            if (paramKeyPair.Key.Length != 0)
                            {
                                // The search starts at the value, so names that appear in the tag
                                // are not counted.
                                var searchOffset = RawContent.IndexOf(paramKeyPair.Key, ValueOffset, StringComparison.OrdinalIgnoreCase);
                                while (-1 != searchOffset)
                                {
                                    // A match is dropped when its start lies from a literal's
                                    // start up to start plus length. For example, a literal at (2,
                                    // 5) excludes starts 2 through 7.
                                    if (StringLiterals.FirstOrDefault((lit) => searchOffset >= lit.Item1 && searchOffset <= (lit.Item1 + lit.Item2)) == null)
                                        parameterReferences.Add(new ParameterReference(paramKeyPair.Key, searchOffset));
                                    // The search moves past the whole name so that matches of one
                                    // name never overlap.
                                    searchOffset = RawContent.IndexOf(paramKeyPair.Key, searchOffset + paramKeyPair.Key.Length, StringComparison.OrdinalIgnoreCase);
                                }
                            }
                        }
                    }
                    // References are grouped by parameter in the dictionary's enumeration order,
                    // not sorted by position.
                    m_parameterReferences = parameterReferences.ToArray();
                }
                return m_parameterReferences;
            }
        }

        /// <summary>
        /// Pairs of (start, length) for double-quoted spans, quotes included, found only in
        /// equation parts. An unmatched final quote is ignored; "a" gives (0, 3).
        /// </summary>
        public List<Tuple<int, int>> StringLiterals
        {
            get
            {
                if (m_stringLiterals == null)
                {
                    m_stringLiterals = new List<Tuple<int, int>>();
                    if (IsEquation)
                    {
                        // Each pass takes an opening quote, finds its closing quote, and the
                        // loop's step searches again after that closing quote. For "a"+"bc" the
                        // quotes at 0, 2, 4 and 7 give (0, 3) and (4, 4).
                        for (var firstIndex = RawContent.IndexOf('\"'); -1 != firstIndex; firstIndex = RawContent.IndexOf('\"', firstIndex + 1))
                        {
                            var tempIndex = firstIndex;
                            firstIndex = RawContent.IndexOf('\"', tempIndex + 1);
                            if (firstIndex == -1)
                                break;
                            m_stringLiterals.Add(new Tuple<int, int>(tempIndex, firstIndex - tempIndex + 1));
                        }
                    }
                }
                return m_stringLiterals;
            }
        }

        public bool IsEvaluatedValueDifferent
        {
            // A null evaluated value means nothing was evaluated, so it never counts as different.
            get { return EvaluatedValue != null && EvaluatedValue != Value; }
        }

        public bool HasIssue
        {
            // An issue made only of whitespace counts as no issue.
            get { return !string.IsNullOrWhiteSpace(Issue); }
        }

        public bool IsConstrained
        {
            // Only null means unconstrained; an empty description still counts as constrained.
            get { return Constraint != null; }
        }

        public bool HasUnits
        {
            get { return Units != null; }
        }

        public bool IsValid
        {
            get { return m_isValid; }
        }

        public bool IsOptional
        {
            get { return m_isOptional; }
        }

        public bool IsEmpty
        {
            get { return Length == 0; }
        }

        public bool TagDefined
        {
            get { return m_tagDefined; }
        }
        public bool IsEquation
        {
            get { return m_isEquation; }
        }
        public bool IsListSubParameter
        {
            get { return m_isListSubParameter; }
        }

        public bool IsParameterName
        {
            get { return m_isParameterName; }
        }

        public bool IsListParameter
        {
            get { return m_isListParameter; }
        }

        /// <summary>
        /// This differs from TagDefined: it is true only when the tag was actually found in the raw
        /// text.
        /// </summary>
        public bool HasTag
        {
            get { return TagOffset != -1; }
        }


        /// <summary>
        /// Splits one entry into parts starting at partOffset. A list parameter entry gives one
        /// part per resolved option, and any other entry gives a single part.
        /// </summary>
        public static IEnumerable<KeywordLinePart> GetLineParts(KeywordEntryStorage entryStorage, int partOffset)
        {

            // The caller advances its running offset by the length of each returned part, so the
            // parts must cover the entry text with no gaps or overlaps.
            var toReturn = new List<KeywordLinePart>();
            var rawContent = entryStorage.ToString();
            // Sub-parameters are recognised by the entry's syntax name alone.
            var isListSubParameter = entryStorage.EntrySyntax.Name == "[ListSubParameter]";
            var isListParamKeywordLine = KeywordFileStorage.IsListParameter(entryStorage.Value);
            // For a sub-parameter, list-ness is judged from the value of the line's last entry
            // rather than from its own value.
            if (isListSubParameter)
                isListParamKeywordLine = KeywordFileStorage.IsListParameter(entryStorage.GetParent<KeywordLineStorage>().Content?.LastOrDefault()?.Value);
            // Only the entry whose syntax is named "[ListParameter]" is split into options; every
            // other entry takes the single-part branch.
            if (isListParamKeywordLine && entryStorage.EntrySyntax.Name == "[ListParameter]")
            {
                // The line's first entry value and this entry's value are resolved into tuples of
                // name, key and tag, one per option.
                var listParamValues = KeywordFileStorage.ResolveListParameter(entryStorage.GetParent<KeywordLineStorage>().Content?.FirstOrDefault()?.Value, entryStorage.Value).ToList();
                // Starting at 0 means the first option's part also takes in any text before its
                // key.
                var prevTupleEndOffset = 0;
                var tupleEndOffset = 0;
                var isValid = false;
                var isResolved = false;
                string issue = null;
                var isEquation = false;
                foreach (var tuple in listParamValues)
                {
                    var paramName = tuple.Item1;
                    var key = tuple.Item2;
                    var tag = tuple.Item3;
                    // Each key is searched from the end of the previous option so that repeated
                    // keys map to their own positions.
                    var tupleStart = rawContent.IndexOf(string.Format("[{0}]", key), prevTupleEndOffset);
                    // Despite the name, this is the position just past the tag. For "[A] x [B] y",
                    // key A with tag x starts at 0 and gives 5. Key B is then searched from 5,
                    // starts at 6, and, being last, ends at 11, so the parts are "[A] x" and " [B]
                    // y".
                    var tagOffset = rawContent.IndexOf(tag, tupleStart) + tag.Length;
                    // The last option runs to the end of the raw text so that the parts together
                    // cover it fully; the others end just after their tag.
                    if (listParamValues.Last() == tuple)
                        tupleEndOffset = rawContent.Length;
                    else
                        tupleEndOffset = tagOffset;
                    // The part's raw text runs from where the previous option ended to where this
                    // one ends.
                    var currKeyParameterRawContents = rawContent.Substring(prevTupleEndOffset, tupleEndOffset - prevTupleEndOffset);
                    // The text from the bracketed key to the end of the tag is passed as the
                    // content, so ContentOffset points at the key.
                    var currKeyParameterValue = rawContent.Substring(tupleStart, tagOffset - tupleStart);
                    // Each option's evaluation sets the flags afresh.
                    var evaluatedValue = StorageConstraintHelper.EvaluateCommon(tag, entryStorage.TopContainer.EvaluatedParameters, entryStorage.UnitSystem, KeywordEntrySyntaxDimension.None, out isValid, out isResolved, out issue, out isEquation);
                    // The key is passed as the tag and the option's tag text as the value, with no
                    // units or constraint, and the part is not optional. By argument position,
                    // IsListSubParameter is always true here and IsParameterName receives the
                    // local sub-parameter flag.
                    var listSubParamPart = new KeywordLinePart(entryStorage.TopContainer, partOffset, currKeyParameterRawContents, currKeyParameterValue, key, tag, evaluatedValue, null, string.Format("Value being supplied to the {0} for the '{1}' option", paramName, tag), null, issue, isEquation, true, isListSubParameter, isListParamKeywordLine, false, isValid);
                    toReturn.Add(listSubParamPart);
                    prevTupleEndOffset = tupleEndOffset;
                    // Advancing by the raw length keeps each option's Offset contiguous with the
                    // one before it.
                    partOffset += currKeyParameterRawContents.Length;
                }
            }
            else
            {
                // A single part spans the whole entry text, uses the trimmed text as its content,
                // and passes null for the constraint or issue when the entry has none.
                toReturn.Add(new KeywordLinePart(entryStorage.TopContainer, partOffset, rawContent, entryStorage.ToStringTrimmed(), entryStorage.Tag, entryStorage.Value, entryStorage.EvaluatedValue, entryStorage.EntrySyntax.Units, entryStorage.EntrySyntax.Description, entryStorage.EntrySyntax?.Constraint?.Description, entryStorage.Issue?.Description, entryStorage.IsEquation, false, isListSubParameter, isListParamKeywordLine, entryStorage.IsOptional, entryStorage.IsValid));
            }
            return toReturn;
        }
    }
}
