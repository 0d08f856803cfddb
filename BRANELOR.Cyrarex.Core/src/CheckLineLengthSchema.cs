using System;
using System.Collections.Generic;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckLineLength : CheckKeywordBase
    {

        private string lineLengthEntryField;

        private string startXEntryField;

        private string startYEntryField;

        private string startZEntryField;

        private string endXEntryField;

        private string endYEntryField;

        private string endZEntryField;

        public CheckLineLength()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineLengthEntry
        {
            get
            {
                return this.lineLengthEntryField;
            }
            set
            {
                this.lineLengthEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartXEntry
        {
            get
            {
                return this.startXEntryField;
            }
            set
            {
                this.startXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartYEntry
        {
            get
            {
                return this.startYEntryField;
            }
            set
            {
                this.startYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartZEntry
        {
            get
            {
                return this.startZEntryField;
            }
            set
            {
                this.startZEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndXEntry
        {
            get
            {
                return this.endXEntryField;
            }
            set
            {
                this.endXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndYEntry
        {
            get
            {
                return this.endYEntryField;
            }
            set
            {
                this.endYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndZEntry
        {
            get
            {
                return this.endZEntryField;
            }
            set
            {
                this.endZEntryField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            if (KeywordStorageBase == null)
                return false;

            float entryLineLength;
            if (!KeywordStorageBase.GetFloat(LineLengthEntry, out entryLineLength))
                return false;

            float startX, startY, startZ, endX, endY, endZ;
            if (!KeywordStorageBase.GetFloat(StartXEntry, out startX) ||
                !KeywordStorageBase.GetFloat(EndXEntry, out endX))
                return false;

            // if any of these coordinates don't exist, we assume them to be 0 for distance calculation
            if (!KeywordStorageBase.GetFloat(StartYEntry, out startY))
                startY = 0;
            if (!KeywordStorageBase.GetFloat(StartZEntry, out startZ))
                startZ = 0;
            if (!KeywordStorageBase.GetFloat(EndYEntry, out endY))
                endY = 0;
            if (!KeywordStorageBase.GetFloat(EndZEntry, out endZ))
                endZ = 0;

            // find the 3D euclidean distance based on the line coordinates specified
            float distance = (float)Math.Sqrt(Math.Pow(startX - endX, 2) + Math.Pow(startY - endY, 2) + Math.Pow(startZ - endZ, 2));

            // check to see if the distance between the two points is longer than the line length entry, but not equal.  Doing it this way
            // is necessary since we are dealing with float representations of numbers that can be subject to round off in the least
            // significant digits.  Thus, it has to be within the smallest tolerance.
            return (entryLineLength < distance && !DoubleComparer.AlmostEquals(entryLineLength, distance, STANDARD_DISTANCE_TOLERANCE));
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckLineLocationDistance : CheckKeywordBase
    {

        private string linesKeywordField;

        private string linesLineNameEntryField;

        private string linesLineLengthEntryField;

        private string linesStartXEntryField;

        private string linesStartYEntryField;

        private string linesStartZEntryField;

        private string linesEndXEntryField;

        private string linesEndYEntryField;

        private string linesEndZEntryField;

        private string locationLineNameEntryField;

        private string locationDistanceEntryField;

        public CheckLineLocationDistance()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesKeyword
        {
            get
            {
                return this.linesKeywordField;
            }
            set
            {
                this.linesKeywordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesLineNameEntry
        {
            get
            {
                return this.linesLineNameEntryField;
            }
            set
            {
                this.linesLineNameEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesLineLengthEntry
        {
            get
            {
                return this.linesLineLengthEntryField;
            }
            set
            {
                this.linesLineLengthEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesStartXEntry
        {
            get
            {
                return this.linesStartXEntryField;
            }
            set
            {
                this.linesStartXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesStartYEntry
        {
            get
            {
                return this.linesStartYEntryField;
            }
            set
            {
                this.linesStartYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesStartZEntry
        {
            get
            {
                return this.linesStartZEntryField;
            }
            set
            {
                this.linesStartZEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesEndXEntry
        {
            get
            {
                return this.linesEndXEntryField;
            }
            set
            {
                this.linesEndXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesEndYEntry
        {
            get
            {
                return this.linesEndYEntryField;
            }
            set
            {
                this.linesEndYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinesEndZEntry
        {
            get
            {
                return this.linesEndZEntryField;
            }
            set
            {
                this.linesEndZEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LocationLineNameEntry
        {
            get
            {
                return this.locationLineNameEntryField;
            }
            set
            {
                this.locationLineNameEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LocationDistanceEntry
        {
            get
            {
                return this.locationDistanceEntryField;
            }
            set
            {
                this.locationDistanceEntryField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordLineStorage locationLine = KeywordStorageBase as KeywordLineStorage;
            KeywordStorage linesKeyword = KeywordFileSection.FindKeyword(LinesKeyword);
            if (locationLine == null || linesKeyword == null)
                return false;

            // get the distance from the line to check
            float linesDistance;
            if (!locationLine.GetEntryEvaluatedValue(LocationDistanceEntry, out linesDistance))
                return false;

            List<KeywordLineStorage> lineList = KeywordFileSection.GetLineList();
            int lineLocationIndex = lineList.IndexOf(locationLine);
            if (lineLocationIndex < 1)
                return false;

            // now look up the stuff
            string lineName = null;
            for (int i = lineLocationIndex - 1; i >= 0; i--)
            {
                if (lineList[i].Type == SyntaxLineType.Keyword ||
                    lineList[i].Type == SyntaxLineType.Section)
                    return false;

                if (lineList[i].Type == SyntaxLineType.Matched &&
                    lineList[i].ContainsEntry(LocationLineNameEntry))
                {
                    if (lineList[i].GetEntryEvaluatedValue(LocationLineNameEntry, out lineName))
                        break;

                    return false;
                }
            }

            if (lineName == null)
                return false;

            bool matched = false;
            float? length = null, startX = null, startY = null, startZ = null, endX = null, endY = null, endZ = null;
            string currentLineName;
            float currentValue;
            foreach (KeywordLineStorage line in linesKeyword.GetMatchedLineList())
            {
                if (line.GetEntryEvaluatedValue(LinesLineNameEntry, out currentLineName))
                {
                    // if it was already matched, get out
                    if (matched)
                        break;

                    matched = currentLineName.Equals(lineName, StringComparison.OrdinalIgnoreCase);
                }

                if (matched)
                {
                    if (line.GetEntryEvaluatedValue(LinesLineLengthEntry, out currentValue))
                        length = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesStartXEntry, out currentValue))
                        startX = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesStartYEntry, out currentValue))
                        startY = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesStartZEntry, out currentValue))
                        startZ = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesEndXEntry, out currentValue))
                        endX = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesEndYEntry, out currentValue))
                        endY = currentValue;

                    if (line.GetEntryEvaluatedValue(LinesEndZEntry, out currentValue))
                        endZ = currentValue;

                }
            }

            if (!matched)
                return false;

            if (!length.HasValue && startX.HasValue && endX.HasValue)
                length = (float)Math.Sqrt(Math.Pow(((float)startX.Value) - ((float)endX.Value), 2) +
                    Math.Pow((startY == null ? 0d : startY.Value) - (endY == null ? 0d : endY.Value), 2) +
                    Math.Pow((startZ == null ? 0d : startZ.Value) - (endZ == null ? 0d : endZ.Value), 2));

            if (!length.HasValue)
                return false;

            return ((float)length.Value < linesDistance || DoubleComparer.AlmostEquals((float)length.Value, linesDistance, STANDARD_DISTANCE_TOLERANCE));
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckLineSectionOverlap : CheckKeywordBase
    {

        private string sectionStartEntryField;

        private string sectionEndEntryField;

        private string lineNameEntryField;

        private string lineLengthEntryField;

        private string startXEntryField;

        private string startYEntryField;

        private string startZEntryField;

        private string endXEntryField;

        private string endYEntryField;

        private string endZEntryField;

        public CheckLineSectionOverlap()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionStartEntry
        {
            get
            {
                return this.sectionStartEntryField;
            }
            set
            {
                this.sectionStartEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionEndEntry
        {
            get
            {
                return this.sectionEndEntryField;
            }
            set
            {
                this.sectionEndEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineNameEntry
        {
            get
            {
                return this.lineNameEntryField;
            }
            set
            {
                this.lineNameEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineLengthEntry
        {
            get
            {
                return this.lineLengthEntryField;
            }
            set
            {
                this.lineLengthEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartXEntry
        {
            get
            {
                return this.startXEntryField;
            }
            set
            {
                this.startXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartYEntry
        {
            get
            {
                return this.startYEntryField;
            }
            set
            {
                this.startYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartZEntry
        {
            get
            {
                return this.startZEntryField;
            }
            set
            {
                this.startZEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndXEntry
        {
            get
            {
                return this.endXEntryField;
            }
            set
            {
                this.endXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndYEntry
        {
            get
            {
                return this.endYEntryField;
            }
            set
            {
                this.endYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndZEntry
        {
            get
            {
                return this.endZEntryField;
            }
            set
            {
                this.endZEntryField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordLineStorage line = KeywordStorageBase as KeywordLineStorage;
            if (line == null)
                return false;

            float start;
            float? end = null;
            if (!line.GetEntryEvaluatedValue(SectionStartEntry, out start))
                return false;

            float endValue;
            if (line.GetEntryEvaluatedValue(SectionEndEntry, out endValue))
                end = endValue;

            List<KeywordLineStorage> lineList = KeywordFileSection.GetLineList();
            int lineLocationCurrent = lineList.IndexOf(line);
            float lineLength;
            if (!CheckKeywordUtil.GetCalculatedLength(lineList, lineLocationCurrent, LineNameEntry, LineLengthEntry, StartXEntry, StartYEntry, StartZEntry, EndXEntry, EndYEntry, EndZEntry, out lineLength))
                return false;

            // check for negatives
            if (start < 0)
                start += lineLength;

            if (end != null && ((float)end.Value) < 0)
                end = ((float)end.Value) + lineLength;

            // now go backward.  Once we've encountered a matched section, get out
            for (int i = lineLocationCurrent - 1; i >= 0; i--)
            {
                // if it's the keyword or section, get out, we're done
                if (lineList[i].Type == SyntaxLineType.Keyword ||
                    lineList[i].Type == SyntaxLineType.Section)
                    return false;

                if (lineList[i].Type == SyntaxLineType.Matched)
                {
                    // if the line name has been encountered, then break since it is the assumption that we'll never overlap with that line
                    // NOTE: Issue if repeating section names are used.
                    if (lineList[i].ContainsEntry(LineNameEntry))
                        return false;

                    if (lineList[i].ContainsEntry(SectionStartEntry))
                    {
                        // capture the information for this one and check.
                        float thisStart;
                        float? thisEnd = null;
                        if (!lineList[i].GetEntryEvaluatedValue(SectionStartEntry, out thisStart))
                            return false;

                        if (lineList[i].GetEntryEvaluatedValue(SectionEndEntry, out endValue))
                            thisEnd = endValue;

                        // if negative, then set it to the length of the line
                        if (thisStart < 0)
                            thisStart += lineLength;

                        if (thisEnd != null && ((float)thisEnd.Value) < 0)
                            thisEnd = ((float)thisEnd.Value) + lineLength;

                        if (end != null && thisEnd != null)
                        {
                            // if there is an end on both, make sure that the start or end value are in between the two values, but the greater than isn't true (tolerance)
                            if (((thisStart > start && thisStart < ((float)end.Value)) || (start > thisStart && start < ((float)thisEnd.Value))) &&
                                !DoubleComparer.AlmostEquals(thisStart, ((float)end.Value), STANDARD_DISTANCE_TOLERANCE) &&
                                !DoubleComparer.AlmostEquals(((float)thisEnd.Value), start, STANDARD_DISTANCE_TOLERANCE))
                                return true;
                        }
                        else if (end != null)
                        {
                            // if the starting point is less than this end value, then we overlap -- not EXACTLY as this could be an issue with the starting value
                            // if this is the section end keyword -- NOTE: Issue if repeating section names are used
                            if (thisStart > start && thisStart < ((float)end.Value) && !DoubleComparer.AlmostEquals(thisStart, ((float)end.Value), STANDARD_DISTANCE_TOLERANCE))
                                return true;
                        }
                        else if (thisEnd != null)
                        {
                            // if its a location based value (inexact from above) and the end value is greater than this start, then we overlap
                            if (start > thisStart && start < ((float)thisEnd.Value) && !DoubleComparer.AlmostEquals(start, ((float)thisEnd.Value), STANDARD_DISTANCE_TOLERANCE))
                                return true;
                        }
                    }
                }
            }

            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckLineSectionPosition : CheckKeywordBase
    {

        private string sectionPositionEntryField;

        private string lineNameEntryField;

        private string lineLengthEntryField;

        private string startXEntryField;

        private string startYEntryField;

        private string startZEntryField;

        private string endXEntryField;

        private string endYEntryField;

        private string endZEntryField;

        public CheckLineSectionPosition()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionPositionEntry
        {
            get
            {
                return this.sectionPositionEntryField;
            }
            set
            {
                this.sectionPositionEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineNameEntry
        {
            get
            {
                return this.lineNameEntryField;
            }
            set
            {
                this.lineNameEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineLengthEntry
        {
            get
            {
                return this.lineLengthEntryField;
            }
            set
            {
                this.lineLengthEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartXEntry
        {
            get
            {
                return this.startXEntryField;
            }
            set
            {
                this.startXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartYEntry
        {
            get
            {
                return this.startYEntryField;
            }
            set
            {
                this.startYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartZEntry
        {
            get
            {
                return this.startZEntryField;
            }
            set
            {
                this.startZEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndXEntry
        {
            get
            {
                return this.endXEntryField;
            }
            set
            {
                this.endXEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndYEntry
        {
            get
            {
                return this.endYEntryField;
            }
            set
            {
                this.endYEntryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndZEntry
        {
            get
            {
                return this.endZEntryField;
            }
            set
            {
                this.endZEntryField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordLineStorage line = KeywordStorageBase as KeywordLineStorage;
            if (line == null)
                return false;

            float sectionPosition;
            if (!line.GetEntryEvaluatedValue(SectionPositionEntry, out sectionPosition))
                return false;

            List<KeywordLineStorage> lineList = KeywordFileSection.GetLineList();
            int lineLocationCurrent = lineList.IndexOf(line);
            float lineLength;
            if (!CheckKeywordUtil.GetCalculatedLength(lineList, lineLocationCurrent, LineNameEntry, LineLengthEntry, StartXEntry, StartYEntry, StartZEntry, EndXEntry, EndYEntry, EndZEntry, out lineLength))
                return false;

            // check for negatives
            if (sectionPosition < 0)
                sectionPosition += lineLength;

            return (lineLength < sectionPosition && !DoubleComparer.AlmostEquals(lineLength, sectionPosition, STANDARD_DISTANCE_TOLERANCE));
        }
    }
}
