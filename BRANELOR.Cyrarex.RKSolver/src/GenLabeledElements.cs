/*
 * Describes a stepped element range whose start, end or both are given as labels instead of
 * numeric ids. Labels are stored without their surrounding braces and stay unresolved until
 * ToResolvedSetItem looks them up in a label-to-id map and returns a plain GenElements range.
 * Until then, GetElements yields nothing.
 */
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class GenLabeledElements : LabeledSetItem
    {
        bool startIsLabel;
        int startId;
        string startLabel;

        bool endIsLabel;
        int endId;
        string endLabel;

        int incr;

        /// <summary>
        /// Each constructor sets at least one endpoint as a label and none takes two numeric ids,
        /// so for instances built here Labels is never empty and its final branch is not reached.
        /// </summary>
        public GenLabeledElements(string start, string end, int incr)
        {
            startIsLabel = true;
            startLabel = CleanLabel(start);

            endIsLabel = true;
            endLabel = CleanLabel(end);

            this.incr = incr;
        }

        public GenLabeledElements(string start, int end, int incr)
        {
            startIsLabel = true;
            startLabel = CleanLabel(start);

            endIsLabel = false;
            endId = end;

            this.incr = incr;
        }

        public GenLabeledElements(int start, string end, int incr)
        {
            startIsLabel = false;
            startId = start;

            endIsLabel = true;
            endLabel = CleanLabel(end);

            this.incr = incr;
        }

        public string GenStartString
        {
            get
            {
                if (startIsLabel)
                {
                    // Braces are added back for display, so a stored label A prints as {A}. The
                    // doubled braces in the format string are literal braces.
                    return string.Format("{{{0}}}", startLabel);
                }
                else
                {
                    return startId.ToString();
                }
            }
        }

        public string GenEndString
        {
            get
            {
                if (endIsLabel)
                {
                    return string.Format("{{{0}}}", endLabel);
                }
                else
                {
                    return endId.ToString();
                }
            }
        }

        public int GenIncr
        {
            get { return incr; }
        }

        public override string[] Labels
        {
            get 
            {
                if (startIsLabel && endIsLabel)
                {
                    return new string[] { startLabel, endLabel };
                }
                else if (startIsLabel)
                {
                    return new string[] { startLabel };
                }
                else if (endIsLabel)
                {
                    return new string[] { endLabel };
                }
                else
                {
                    return new string[0];
                }
            }
        }

        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            // We don't implement this as we don't know our labels...let's return an empty set
            return new HashSet<int>();
        }

        /// <summary>
        /// Every instance has at least one label, so the map is always queried. The method returns
        /// null when any label is missing. Otherwise labels are swapped for ids and the increment
        /// is passed through unchecked, so a zero or wrong-direction step yields an empty
        /// GenElements range.
        /// </summary>
        public override SetItem ToResolvedSetItem(IDictionary<string, int> elementLabels)
        {
            // Verify dictionary and labels provided 
            if ((startIsLabel && !elementLabels.ContainsKey(startLabel))
                || ( endIsLabel && !elementLabels.ContainsKey(endLabel)))
            {
                // No good...not found
                return null;
            }

            // Do some translation
            int start = (startIsLabel) ? elementLabels[startLabel] : startId;
            int end = (endIsLabel) ? elementLabels[endLabel] : endId;

            // Return new item
            return new GenElements(start, end, incr);
        }
    }
}
