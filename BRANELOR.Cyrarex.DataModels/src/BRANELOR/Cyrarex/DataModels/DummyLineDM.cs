/*
 * Wraps one parsed line (a KeywordLineStorage) together with the data model that owns it. The
 * line's text is rebuilt from the storage on every read. The line counts as significant only when
 * it is a keyword line. Marking the model dirty passes up to the owning keyword file's FileDM.
 * UpdateContent can replace the line, but only with one reparsed line that is neither a keyword
 * line nor a matched line.
 */
using System;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.DataModels
{
    public class DummyLineDM : DataModelBase
    {
        /// <summary>
        /// Owner model given at construction, returned by GetParent.
        /// </summary>
        private DataModelBase _parent = null;
        /// <summary>
        /// Storage object this model edits in place; the constructor does not copy it.
        /// </summary>
        private KeywordLineStorage _trueLine = null;

        // C'tors
        public DummyLineDM(KeywordLineStorage lineStorage, DataModelBase parentDataModel)
        {
            _parent = parentDataModel;
            _trueLine = lineStorage;
            State = ModelStates.Valid;          // Default state.
        }

        internal KeywordLineStorage GetLineStorage()
        {
            return _trueLine;
        }

        public string Text
        {
            // Converted afresh on each get, so the value reflects any edits made by UpdateContent.
            get { return KeywordToTextConverter.ConvertToText(GetLineStorage(), true); }
        }

        /// <summary>
        /// Only keyword lines count as significant. Every other line type does not.
        /// </summary>
        public override bool IsSignificant
        {
            get
            {
                return GetLineStorage().Type == SyntaxLineType.Keyword;
            }
        }

        protected override void OnSetDirtyFlag()
        {
            // Only a change to dirty passes upward; clearing the flag leaves the file untouched.
            // If the top parent is not a KeywordFileDM, nothing happens.
            if (IsDirty)
            {
                KeywordFileDM keywordFileDM = GetTopParent() as KeywordFileDM;
                if (keywordFileDM != null)
                {
                    keywordFileDM.FileDM.IsDirty = true;
                }
            }
        }

        public override DataModelBase GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Null content leaves the line untouched. Keyword lines and matched (input data)
        /// lines are never rewritten here.
        /// </summary>
        public void UpdateContent(string content, UnitSystem unitSystem)
        {
            if (content != null)
            {
                if ((GetLineStorage().Type != SyntaxLineType.Keyword) && (GetLineStorage().Type != SyntaxLineType.Matched))
                {
                    var contentObj = KeywordParser.ParseKeywordContent(content, unitSystem).Content;
                    // The line is rewritten only when the content parses to exactly one element;
                    // any other count leaves it unchanged.
                    if (contentObj.Count == 1)
                    {
                        var parsedLine = contentObj[0] as KeywordLineStorage;
                        // Rejecting keyword and matched results stops a plain line from turning
                        // into a kind that this method refuses to edit.
                        if (parsedLine != null &&
                            parsedLine.Type != SyntaxLineType.Keyword &&
                            parsedLine.Type != SyntaxLineType.Matched)
                        {
                            // The text and type are copied into the existing storage object, so
                            // every holder of that object sees the new line.
                            GetLineStorage().OriginalLine = parsedLine.OriginalLine;
                            GetLineStorage().Type = parsedLine.Type;
                            IsDirty = true;
                        }
                    }
                }
            }
        }
    }
}
