using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
#pragma warning disable 1591
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute("KeywordOptionalSyntax", Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    public class KeywordOptionalSyntax : KeywordSyntaxSubItem {
        
        private object[] itemsField;
        
        private string nameField;
        
        private KeywordOptionalSyntaxType typeField;
        
        private string minRequiredField;
        
        private string maxAllowedField;

        public KeywordOptionalSyntax()
        {
            this.maxAllowedField = "unbounded";
        }

        public override bool GetMinimumRequired(out int Minimum)
        {
            Minimum = 0;
            if (MinRequired == null || MinRequired.Length < 1) return false;
            if (int.TryParse(MinRequired, out Minimum)) return true;
            return false;
        }

        public override bool GetMaximumAllowed(out int Maximum)
        {
            Maximum = 0;
            if (MaxAllowed == null || MaxAllowed.Length < 1 || MaxAllowed == "unbounded") return false;
            if (int.TryParse(MaxAllowed, out Maximum)) return true;
            return false;
        }

        /// <summary>
        /// The first item in this Optional collection needs to be either a line or another item.
        /// Then, all the lines will be tested against the input.
        /// When there is a match, the algorithm will loop back to try this again.
        /// </summary>
        public bool MatchAgainstRule(List<Tuple<string, bool>> content, Dictionary<int, List<KeywordLineStorage>> possibleMatches, bool[] badLines, int firstLine, int lastLine, out int linesMatched, out KeywordOptionalStorage resultingOptionalStorage, ref bool noMoreData, ref int deepestMatch, UnitSystem unitSystem)
        {
            linesMatched = 0;
            resultingOptionalStorage = null;

            if (Items == null || Items.Length < 1) return false;

            if (Items[0] is KeywordLineSyntax)
                return MatchAgainstRuleLines(content, possibleMatches, badLines, firstLine, lastLine, out linesMatched, out resultingOptionalStorage, ref noMoreData, ref deepestMatch, unitSystem);
            else if (Items[0] is KeywordSectionSyntax)
                return MatchAgainstRuleSections(content, possibleMatches, badLines, firstLine, lastLine, out linesMatched, out resultingOptionalStorage, ref noMoreData, ref deepestMatch, unitSystem);

            return false;
        }

        private bool MatchAgainstRuleLines(List<Tuple<string, bool>> content, Dictionary<int, List<KeywordLineStorage>> possibleMatches, bool[] badLines, int firstLine, int lastLine, out int linesMatched, out KeywordOptionalStorage resultingOptionalStorage, ref bool noMoreData, ref int deepestMatch, UnitSystem unitSystem)
        {
            Dictionary<KeywordLineSyntax, int> lineSyntaxCounts = new System.Collections.Generic.Dictionary<KeywordLineSyntax, int>();

            //put all KeywordLineSyntax objects into a dictionary of KeywordLineSyntax
            //each may appear 0 to i times depending on syntax, requirements
            foreach (object o in Items) if (o is KeywordLineSyntax) lineSyntaxCounts.Add(o as KeywordLineSyntax, 0);

            int currLine = firstLine;

            //build up holding structure: KeywordOptionalStorage.
            resultingOptionalStorage = new KeywordOptionalStorage(this, unitSystem);
            linesMatched = 0;

            //match against remaining data
            int currentMatch = 0;
            while (!noMoreData && MatchAgainstRuleAnyLine(lineSyntaxCounts, content[currLine + currentMatch], possibleMatches[currLine + currentMatch], badLines[currLine + currentMatch], out KeywordLineStorage resultingLineStorage, unitSystem))
            {
                //holding structure
                resultingOptionalStorage.Content.Add(resultingLineStorage);

                currentMatch++;

                //snap shot of comparative depth for error checking
                if (currLine + currentMatch > deepestMatch) deepestMatch = currLine + currentMatch;

                //loop back...
                noMoreData = currLine + currentMatch > lastLine;
            }

            //verify Mandatory requirements
            bool success = true;

            //when exclusive, regardless of how many lines are given in syntax, only one (non 0-min) is required to have been matched.
            if (Type == KeywordOptionalSyntaxType.Exclusive)
            {
                success = false;

                foreach (KeywordLineSyntax k in lineSyntaxCounts.Keys)
                    if (lineSyntaxCounts[k] > 0)
                    {
                        success = k.CheckAgainstMinimum(lineSyntaxCounts[k]);
                        break;
                    }
            }
            else
            {
                Int32 lineCountGrandTotal = 0;
                success = true;

                //when not exclusive, all lines must have been matched (at least minimum)
                foreach (KeywordLineSyntax k in lineSyntaxCounts.Keys)
                    if (lineSyntaxCounts[k] > 0)
                    {
                        lineCountGrandTotal += lineSyntaxCounts[k];
                        success &= k.CheckAgainstMinimum(lineSyntaxCounts[k]);
                    }

                success = success && (lineCountGrandTotal > 0);
            }

            //increment lines considered
            if (success)
                linesMatched = linesMatched + currentMatch;

            return success;
        }

        private bool MatchAgainstRuleAnyLine(Dictionary<KeywordLineSyntax, int> lineSyntaxCounts, Tuple<string, bool> lineAndSource, List<KeywordLineStorage> possibleMatches, bool isBad, out KeywordLineStorage resultingLineStorage, UnitSystem unitSystem)
        {
            resultingLineStorage = null;

            //if exclusive, previously recorded hits of any line type MUST be zero
            foreach (KeywordLineSyntax l in lineSyntaxCounts.Keys)
            {
                if (CheckLineCountLessThanMax(lineSyntaxCounts, l))
                {
                    Int32 linesMatched = 0; //not used for lines
                    if (l.MatchAgainstRule(lineAndSource, possibleMatches, isBad,
                        out resultingLineStorage, ref linesMatched, unitSystem))
                    {
                        //only track number of hits if it wasn't just a comment
                        if (resultingLineStorage.Type == SyntaxLineType.Matched)
                            lineSyntaxCounts[l]++;

                        return true;
                    }
                }
            }

            return false;
        }

        private bool CheckLineCountLessThanMax(Dictionary<KeywordLineSyntax, int> lineSyntaxCounts, KeywordLineSyntax thisLineSyntax)
        {
            if (Type == KeywordOptionalSyntaxType.Exclusive)
            {
                foreach (KeywordLineSyntax l in lineSyntaxCounts.Keys)
                    if (l != thisLineSyntax && lineSyntaxCounts[l] > 0) return false;
            }

            return thisLineSyntax.CheckAgainstMaximum(lineSyntaxCounts[thisLineSyntax] + 1);
        }

        private bool MatchAgainstRuleSections(List<Tuple<string, bool>> content, Dictionary<int, List<KeywordLineStorage>> possibleMatches, bool[] badLines, int firstLine, int lastLine, out int linesMatched, out KeywordOptionalStorage resultingOptionalStorage, ref bool noMoreData, ref int deepestMatch, UnitSystem unitSystem)
        {
            Dictionary<KeywordSectionSyntax, int> sectionSyntaxCounts = new System.Collections.Generic.Dictionary<KeywordSectionSyntax, int>();

            //put all KeywordSectionSyntax objects into a dictionary of KeywordSectionSyntax
            //each may appear 0 to i times depending on syntax, requirements
            foreach (object o in Items) if (o is KeywordSectionSyntax) sectionSyntaxCounts.Add(o as KeywordSectionSyntax, 0);

            int currLine = firstLine;

            //build up holding structure: KeywordOptionalStorage.
            resultingOptionalStorage = new KeywordOptionalStorage(this, unitSystem);
            linesMatched = 0;

            //match against data
            int currentLine = 0;
            int advanceLine = 0;
            while (!noMoreData && MatchAgainstRuleAnySection(sectionSyntaxCounts, content, possibleMatches, badLines, currLine + currentLine, lastLine,
                out advanceLine, out KeywordSectionStorage resultingSectionStorage, ref noMoreData, ref deepestMatch, unitSystem))
            {
                //holding structure
                resultingOptionalStorage.Content.Add(resultingSectionStorage);

                currentLine += advanceLine;

                //snap shot of comparative depth for error checking
                if (currLine + currentLine > deepestMatch) deepestMatch = currLine + currentLine;

                //loop back...
                noMoreData = currLine + currentLine > lastLine;
            }

            //verify Mandatory requirements
            bool success = true;

            //when exclusive, regardless of how many lines are given in syntax, only one (non 0-min) is required to have been matched.
            if (Type == KeywordOptionalSyntaxType.Exclusive)
            {
                success = false;

                foreach (KeywordSectionSyntax s in sectionSyntaxCounts.Keys)
                    if (sectionSyntaxCounts[s] > 0)
                    {
                        success = s.CheckAgainstMinimum(sectionSyntaxCounts[s]);
                        break;
                    }
            }
            else
            {
                Int32 sectionCountGrandTotal = 0;
                success = true;

                //when not exclusive, all sections must have been matched (at least minimum)
                foreach (KeywordSectionSyntax s in sectionSyntaxCounts.Keys)
                    if (sectionSyntaxCounts[s] > 0)
                    {
                        sectionCountGrandTotal += sectionSyntaxCounts[s];
                        success &= s.CheckAgainstMinimum(sectionSyntaxCounts[s]);
                    }

                success = success && (sectionCountGrandTotal > 0);
            }

            //update lines considered and passback
            if (success) linesMatched = linesMatched + currentLine;

            return success;
        }

        private bool MatchAgainstRuleAnySection(Dictionary<KeywordSectionSyntax, int> sectionSyntaxCounts, List<Tuple<string, bool>> content, 
            Dictionary<int, List<KeywordLineStorage>> possibleMatches, bool[] badLines, int firstLine, int lastLine, out int linesMatched, out KeywordSectionStorage resultingSectionStorage, ref bool noMoreData, ref int deepestMatch, UnitSystem unitSystem)
        {
            resultingSectionStorage = null;
            linesMatched = 0;

            //if exclusive, previously recorded hits of any line type MUST be zero
            foreach (KeywordSectionSyntax s in sectionSyntaxCounts.Keys)
            {
                if (CheckSectionCountLessThanMax(sectionSyntaxCounts, s))
                {
                    int linesConsidered = 0;

                    if (s.MatchAgainstRule(content, possibleMatches, badLines, firstLine, lastLine,
                        out linesConsidered, out resultingSectionStorage, ref noMoreData, ref deepestMatch, unitSystem))
                    {
                        sectionSyntaxCounts[s]++;
                        linesMatched = linesConsidered;
                        return true;
                    }
                }
            }

            return false;
        }

        private bool CheckSectionCountLessThanMax(Dictionary<KeywordSectionSyntax, int> sectionSyntaxCounts, KeywordSectionSyntax thisSectionSyntax)
        {
            if (Type == KeywordOptionalSyntaxType.Exclusive)
            {
                foreach (KeywordSectionSyntax s in sectionSyntaxCounts.Keys)
                    if (s != thisSectionSyntax && sectionSyntaxCounts[s] > 0) return false;
            }

            return thisSectionSyntax.CheckAgainstMaximum(sectionSyntaxCounts[thisSectionSyntax] + 1);
        }

        public override KeywordSyntaxBasePosition GetHeadPosition()
        {
            return GetHeadPositionFrom(null, null, null, Items);
        }

        public override KeywordSyntaxSubItem GetNext(ref KeywordSyntaxBasePosition Pos)
        {
            return GetNextFrom(ref Pos, null, null, null, Items);
        }

        #region KeywordStorageBase Compatibility

        public override KeywordStorageBase CreateAppropriateStorage(UnitSystem unitSystem)
        {
            return new KeywordOptionalStorage(this, unitSystem);
        }

        internal override bool Validate(string Keyword, HashSet<string> EntryNames, List<string> Messages)
        {
            //must pass all children
            bool ret = true;

            KeywordSyntaxBasePosition p = GetHeadPosition();
            while (p != null)
            {
                KeywordSyntaxSubItem item = GetNext(ref p);

                if (item.CheckAgainstMinimum(0))
                {
                    Messages.Add(string.Format(MLIF.KWD_Form_Validate_Empty_Optional, Keyword));
                    ret = false;
                }

                ret &= item.Validate(Keyword, EntryNames, Messages);
            }

            return ret;
        }

        #endregion

        [System.Xml.Serialization.XmlElementAttribute("KeywordLineSyntax", typeof(KeywordLineSyntax))]
        [System.Xml.Serialization.XmlElementAttribute("KeywordSectionSyntax", typeof(KeywordSectionSyntax))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public KeywordOptionalSyntaxType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string MinRequired {
            get {
                return this.minRequiredField;
            }
            set {
                this.minRequiredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("Unbounded")]
        public string MaxAllowed {
            get {
                return this.maxAllowedField;
            }
            set {
                this.maxAllowedField= value;
            }
        }
    }
#pragma warning restore 1591
}
