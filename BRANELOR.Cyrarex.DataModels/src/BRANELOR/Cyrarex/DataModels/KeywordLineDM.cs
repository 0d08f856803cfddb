/*
 * Builds a read-only view of one line of a keyword document. The constructor holds the line
 * storage's read lock while it splits each entry into parts with running offsets. In the same pass
 * it gathers syntax issues from the line and from its ancestors, keeping only ancestor issues
 * reported for this line. Afterwards most properties read straight through to the line storage,
 * and GetLinePart maps a character offset to a part and caches the answer.
 */
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;

namespace BRANELOR.Cyrarex.DataModels
{
    public class KeywordLineDM : DataModelBase
    {
        private KeywordLineStorage m_internalKeywordLine;
        private DataModelBase m_parentDocument;
        private List<Issue> m_syntaxIssues;
        /// <summary>
        /// Cache of offset-to-part lookups from GetLinePart, filled only when a part is found;
        /// nothing in this class clears it.
        /// </summary>
        private Dictionary<int, KeywordLinePart> partAt = new Dictionary<int, KeywordLinePart>();

        public KeywordLineDM(KeywordDocumentDM parentDocument, int lineNumber)
        {
            m_syntaxIssues = new List<Issue>();
            m_parentDocument = parentDocument;
            m_internalKeywordLine = parentDocument.GetKeywordStorage().GetLineByIndex(lineNumber - 1);
            if (m_parentDocument == null || m_internalKeywordLine == null || m_internalKeywordLine.Content == null || m_internalKeywordLine.TopContainer == null)
                State = ModelStates.Invalid;
            else
            {
                using (m_internalKeywordLine.WaitToReadLock())
                {
                    m_lineParts = new List<KeywordLinePart>();
                    // Each entry is given the total length of all parts produced before it, so if
                    // the first entry yields parts of lengths 3 and 4, the second entry starts at
                    // 7.
                    var offset = 0;
                    foreach (KeywordEntryStorage entryStorage in m_internalKeywordLine.Content)
                    {
                        foreach (var part in KeywordLinePart.GetLineParts(entryStorage, offset))
                        {
                            offset += part.Length;
                            Parts.Add(part);
                        }
                    }
                    //Add syntax issues related to this line.
                    m_syntaxIssues.AddRange(m_internalKeywordLine.SyntaxIssues);
                    // The line's own issues are added first, then those of each ancestor from
                    // nearest outward, so TopIssue and TopIssueLevel report the line's own first
                    // issue whenever it has one.
                    var parent = m_internalKeywordLine.Parent;
                    //Find syntax issues in all parent objects
                    while (parent != null)
                    {
                        var syntaxErrorParent = parent as KeywordStorageBase;
                        if (syntaxErrorParent != null)
                            m_syntaxIssues.AddRange(syntaxErrorParent.SyntaxIssues.Where(e => e.Line == lineNumber));
                        var storageContent = parent as IStorageContent;
                        // The walk stops at the first ancestor that does not expose a Parent
                        // through IStorageContent.
                        if (storageContent == null)
                            break;
                        parent = storageContent.Parent;
                    }
                }
                State = ModelStates.Valid;
            }
        }

        public string Text
        {
            get { return KeywordToTextConverter.ConvertToText(m_internalKeywordLine, true); }
        }

        private List<KeywordLinePart> m_lineParts;

        public List<KeywordLinePart> Parts
        {
            get { return m_lineParts; }
        }

        public KeywordLineSyntax Syntax
        {
            get { return m_internalKeywordLine.LineSyntax; }
        }

        public string TopIssue
        {
            get { return HasIssues ? m_syntaxIssues.First().Description : string.Empty; }
        }

        public IssueLevels TopIssueLevel
        {
            get { return HasIssues ? m_syntaxIssues.First().Level : IssueLevels.None; }
        }

        public bool HasIssues
        {
            get { return m_syntaxIssues.Count > 0; }
        }

        /// <summary>
        /// WhiteSpace maps to Empty and PreprocessorDirective to Directive; any storage type not
        /// listed falls back to Unmatched.
        /// </summary>
        public KeywordLineTypes LineType
        {
            get
            {
                switch (m_internalKeywordLine.Type)
                {
                    case SyntaxLineType.Matched:
                        return KeywordLineTypes.Matched;
                    case SyntaxLineType.WhiteSpace:
                        return KeywordLineTypes.Empty;
                    case SyntaxLineType.Comment:
                        return KeywordLineTypes.Comment;
                    case SyntaxLineType.Keyword:
                        return KeywordLineTypes.Keyword;
                    case SyntaxLineType.Section:
                        return KeywordLineTypes.Section;
                    case SyntaxLineType.PreprocessorDirective:
                        return KeywordLineTypes.Directive;
                    default:
                        return KeywordLineTypes.Unmatched;
                }
            }
        }

        public bool RequiredEntriesBlank
        {
            get { return m_internalKeywordLine.RequiredEntriesBlank; }
        }

        public bool IsValid
        {
            get { return m_internalKeywordLine.IsValid; }
        }

        public bool HasInvalidParts
        {
            get { return Parts.FirstOrDefault(e => !e.IsValid) != null; }
        }

        public bool IsExternal
        {
            get { return m_internalKeywordLine.IsExternal; }
        }
        /// <summary>
        /// Returns the part whose Offset to EndOffset range includes offset, or null for a negative
        /// or unmatched offset. With precise set, an offset inside a part but before its
        /// ContentOffset also yields null; a null part passes that check unchanged because the
        /// lifted comparison is false.
        /// </summary>
        public KeywordLinePart GetLinePart(int offset, bool precise)
        {
            var part = default(KeywordLinePart);
            if (offset >= 0)
            {
                if (partAt.ContainsKey(offset))
                    part = partAt[offset];
                else
                {
                    // The scan does not stop at the first match, so when two parts share a
                    // boundary offset the later part in Parts wins and is cached; a miss is not
                    // cached and scans again next time.
                    foreach (var currPart in Parts)
                    {
                        if (offset >= currPart.Offset && offset <= currPart.EndOffset)
                            part = partAt[offset] = currPart;
                    }
                }
                if (precise && offset < part?.ContentOffset)
                    part = null;
            }
            return part;
        }

        public List<string> GetDefinedValues(string type)
        {
            // Returns an empty list rather than null when the line has no definitions or none of
            // this type.
            if (m_internalKeywordLine.DefinitionTypes != null && m_internalKeywordLine.DefinitionTypes.Contains(type))
                return m_internalKeywordLine.GetDefinedValuesForType(type);
            else
                return new List<string>();
        }

        public override DataModelBase GetParent()
        {
            return m_parentDocument;
        }
    }
}
