using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class KeywordSectionSyntax : KeywordSyntaxSubItem
    {
        private InvalidWhen[] syntaxConstraintField;

        private KeywordLineSyntax[] keywordLineSyntaxField;

        private KeywordSectionSyntax[] keywordSectionSyntax1Field;

        private KeywordOptionalSyntax[] keywordOptionalSyntaxField;

        private string minRequiredField;

        private string maxAllowedField;

        private string helpContextField;

        /// <remarks/>
        public KeywordSectionSyntax()
        {
            this.maxAllowedField = "Unbounded";
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InvalidWhen", IsNullable = false)]
        public InvalidWhen[] SyntaxConstraint
        {
            get { return this.syntaxConstraintField; }
            set { this.syntaxConstraintField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("KeywordLineSyntax")]
        public KeywordLineSyntax[] KeywordLineSyntax
        {
            get { return this.keywordLineSyntaxField; }
            set { this.keywordLineSyntaxField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("KeywordSectionSyntax")]
        public KeywordSectionSyntax[] KeywordSectionSyntax1
        {
            get { return this.keywordSectionSyntax1Field; }
            set { this.keywordSectionSyntax1Field = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("KeywordOptionalSyntax")]
        public KeywordOptionalSyntax[] KeywordOptionalSyntax
        {
            get { return this.keywordOptionalSyntaxField; }
            set { this.keywordOptionalSyntaxField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string MinRequired
        {
            get { return this.minRequiredField; }
            set { this.minRequiredField = value; }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("Unbounded")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxAllowed
        {
            get { return this.maxAllowedField; }
            set { this.maxAllowedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HelpContext
        {
            get { return this.helpContextField; }
            set { this.helpContextField = value; }
        }

        public override bool GetMinimumRequired(out int Minimum)
        {
            Minimum = 0;

            if ((MinRequired == null) || (MinRequired.Length < 1))
                return false;

            if (int.TryParse(MinRequired, out Minimum))
            {
                return true;
            }

            return false;
        }

        public override bool GetMaximumAllowed(out int Maximum)
        {
            Maximum = 0;

            if ((MaxAllowed == null) || (MaxAllowed.Length < 1) ||(MaxAllowed == "Unbounded"))
                return false;

            if (int.TryParse(MaxAllowed, out Maximum))
            {
                return true;
            }

            return false;
        }

        public bool MatchAgainstRule(List<Tuple<string, bool>> content, Dictionary<int, List<KeywordLineStorage>> possibleMatches, bool[] badLines, int firstLine, int lastLine, out int linesMatched, out KeywordSectionStorage resultingSectionStorage, ref bool noMoreData, ref int deepestMatch, BRANELOR.Cyrarex.Units.UnitSystem unitSystem)
        {
            var curLine = firstLine;
            noMoreData = false;

            KeywordSectionStorage returnValue = new KeywordSectionStorage(this, unitSystem);
            resultingSectionStorage = null;
            linesMatched = 0;

            if (KeywordLineSyntax != null)
            {
                //Collecting lines
                foreach (KeywordLineSyntax l in KeywordLineSyntax)
                {
                    KeywordLineStorage kl;
                    int localLines = 0;
                    int lineMatches = 0;
                    while (!noMoreData && l.CheckAgainstMaximum(lineMatches + 1) && l.MatchAgainstRule(content[curLine + localLines], possibleMatches[curLine + localLines], badLines[curLine + localLines], out kl, ref lineMatches, unitSystem))
                    {
                        returnValue.Content.Add(kl);
                        localLines += 1;

                        if (curLine + localLines > deepestMatch)
                            deepestMatch = curLine + localLines;

                        noMoreData = ((curLine + localLines) > lastLine);
                    }

                    //if we didn't meet the minimum requirements it isn't a match
                    if (!l.CheckAgainstMinimum(lineMatches))
                        return false;

                    linesMatched += localLines;
                    curLine += localLines;
                    localLines = 0;

                    if (noMoreData)
                    {
                        resultingSectionStorage = returnValue;
                        return true;
                    }
                }
            }
            if (KeywordSectionSyntax1 != null)
            {
                //Collecting sections
                foreach (KeywordSectionSyntax s in KeywordSectionSyntax1)
                {
                    KeywordSectionStorage ss;
                    int localLines = 0;
                    int localSections = 0;
                    int localSectionMatches = 0;
                    while (!noMoreData && s.CheckAgainstMaximum(localSectionMatches + 1) && s.MatchAgainstRule(content, possibleMatches, badLines, curLine + localLines, lastLine, out localSections, out ss, ref noMoreData, ref deepestMatch, unitSystem))
                    {
                        returnValue.Content.Add(ss);
                        localLines += localSections;
                        localSectionMatches += 1;
                    }

                    //if we didn't meet the minimum requirements it isn't a match
                    if (!s.CheckAgainstMinimum(localSectionMatches))
                        return false;

                    linesMatched += localLines;
                    curLine += localLines;

                    if (noMoreData)
                    {
                        resultingSectionStorage = returnValue;
                        return true;
                    }
                }
            }
            if (KeywordOptionalSyntax != null)
            {
                //Collecting optionals
                foreach (KeywordOptionalSyntax o in KeywordOptionalSyntax)
                {
                    KeywordOptionalStorage os;
                    int localLines = 0;
                    int localSectionMatches = 0;
                    int localSections;
                    while (!noMoreData && o.CheckAgainstMaximum(localSectionMatches + 1) && o.MatchAgainstRule(content, possibleMatches, badLines, curLine + localLines, lastLine, out localSections, out os, ref noMoreData, ref deepestMatch, unitSystem))
                    {
                        returnValue.Content.Add(os);
                        localLines += localSections;
                        localSectionMatches += 1;
                    }

                    //if we didn't meet the minimum requirements it isn't a match
                    if (!o.CheckAgainstMinimum(localSectionMatches))
                        return false;

                    linesMatched += localLines;
                    curLine += localLines;

                    if (noMoreData)
                    {
                        resultingSectionStorage = returnValue;
                        return true;
                    }
                }
            }

            if (firstLine == curLine)
            {
                //we found nothing
                return false;
            }

            resultingSectionStorage = returnValue;
            return true;
        }

        public override KeywordSyntaxBasePosition GetHeadPosition()
        {
            return GetHeadPositionFrom(KeywordLineSyntax, KeywordSectionSyntax1, KeywordOptionalSyntax, null);
        }

        public override KeywordSyntaxSubItem GetNext(ref KeywordSyntaxBasePosition Pos)
        {
            return GetNextFrom(ref Pos, KeywordLineSyntax, KeywordSectionSyntax1, KeywordOptionalSyntax, null);
        }

        public override KeywordStorageBase CreateAppropriateStorage(BRANELOR.Cyrarex.Units.UnitSystem unitSystem)
        {
            return new KeywordSectionStorage(this, unitSystem);
        }

        internal bool IsCombinableTaggedSecion()
        {
            if(KeywordLineSyntax == null || KeywordLineSyntax.Length != 2)
                return false;
            if( (KeywordSectionSyntax1 != null && KeywordSectionSyntax1.Length > 0) || (KeywordOptionalSyntax != null && KeywordOptionalSyntax.Length > 0) )
                return false;
            if ( ! KeywordLineSyntax[0].IsTagOnly() )
                return false;
            int val;
            if(KeywordLineSyntax[1].GetMaximumAllowed(out val))
                return false;

            return true;
        }

        internal override void AssignHelpContextBookmarks()
        {
            if (HelpContext != null && HelpContext.Length > 0)
            {
                HelpContextBookmark = HelpContext;
            } 
            base.AssignHelpContextBookmarks();
        }
    }
}
