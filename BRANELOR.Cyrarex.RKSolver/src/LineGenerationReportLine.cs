using System;
using System.Collections.Generic;
using System.Text;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A model that represents one row of the line generation report.
    /// </summary>
    public class LineGenerationReportLine
    {
        /// <summary>
        /// The hashset of unique element labels.
        /// </summary>
        private HashSet<string> uniqueLabels;

        /// <summary>
        /// The line name.
        /// </summary>
        private string lineName;

        /// <summary>
        /// The section name.
        /// </summary>
        private string sectionName;

        /// <summary>
        /// The element number.
        /// </summary>
        private string elementNumber;

        /// <summary>
        /// The element length.
        /// </summary>
        private string elementLength;

        /// <summary>
        /// The cumulative length.
        /// </summary>
        private string cumulativeLength;

        /// <summary>
        /// The display text of the element labels.
        /// </summary>
        private string elementLabels;

        /// <summary>
        /// Every text property starts as an empty string rather than null. A row with nothing
        /// filled in therefore shows blank cells.
        /// </summary>
        public LineGenerationReportLine()
        {
            this.uniqueLabels = new HashSet<string>();
            this.LineName = string.Empty;
            this.SectionName = string.Empty;
            this.ElementNumber = string.Empty;
            this.ElementLength = string.Empty;
            this.CumulativeLength = string.Empty;
            // The display text stays empty until the first label is added.
            this.SetElementLabelsDisplay(string.Empty);
        }

        public string LineName
        {
            get
            {
                return this.lineName;
            }
            set
            {
                this.lineName = value;
            }
        }

        public string SectionName
        {
            get
            {
                return this.sectionName;
            }

            set
            {
                this.sectionName = value;
            }
        }

        public string ElementNumber
        {
            get
            {
                return this.elementNumber;
            }

            set
            {
                this.elementNumber = value;
            }
        }

        public string ElementLength
        {
            get
            {
                return this.elementLength;
            }

            set
            {
                this.elementLength = value;
            }
        }

        public string CumulativeLength
        {
            get
            {
                return this.cumulativeLength;
            }

            set
            {
                this.cumulativeLength = value;
            }
        }

        /// <summary>
        /// This has no public setter. It changes only through AddElementLabel, so it always
        /// reflects the set of unique labels.
        /// </summary>
        public string ElementLabels
        {
            get
            {
                return this.elementLabels;
            }
        }

        private void SetElementLabelsDisplay(string newValue)
        {
            this.elementLabels = newValue;
        }

        /// <summary>
        /// Adds an element label, if that label does not exist in the list.
        /// </summary>
        /// <param name="newLabel">The new label.</param>
        public void AddElementLabel(string newLabel)
        {
            // Duplicates are matched with the default case-sensitive string comparison. A repeated
            // label returns early and leaves the display text unchanged.
            if (this.uniqueLabels.Contains(newLabel))
            {
                return;
            }

            // A null label is accepted by the set. StringBuilder appends nothing for null, so it
            // shows up as an empty entry between separators.
            this.uniqueLabels.Add(newLabel);
            // The display string is rebuilt from the whole set on every new label. HashSet does
            // not promise insertion order, so the labels may not appear in the order they were
            // added.
            StringBuilder builder = new StringBuilder();
            bool isFirstElementLabel = true;
            foreach (string label in this.uniqueLabels)
            {
                // The separator goes only between labels, never before the first or after the
                // last. For example, labels "A" and "B" give "A", then the separator, then "B".
                if (!isFirstElementLabel)
                {
                    builder.Append(Resources.DEFAULT_LIST_SEPARATOR);
                }
                else
                {
                    isFirstElementLabel = false;
                }

                builder.Append(label);
            }

            this.SetElementLabelsDisplay(builder.ToString());
        }
    }
}
