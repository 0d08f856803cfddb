/*
 * Collects generation output as a flat, observable list of rows, filled in call order: a line,
 * then its sections and elements, then element labels. A section name or element is written into
 * the last row while that row's ElementNumber is an empty string, so one row can carry a line, a
 * section and a first element together; otherwise a new row is appended. Labels attach only to
 * rows already holding that element, so they must be added after the elements.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A report of lines created
    /// </summary>
    public class LineGenerationReport
    {
        private readonly ObservableCollection<LineGenerationReportLine> reportLines;
        /// <summary>
        /// Name of the latest section since the last AddLine, used to collapse consecutive sections
        /// of the same name into one heading.
        /// </summary>
        private string lastSectionName;

        public LineGenerationReport()
        {
            this.reportLines = new ObservableCollection<LineGenerationReportLine>();
        }

        /// <summary>
        /// Report lines/sections/elements are added incrementally here
        /// </summary>
        public ObservableCollection<LineGenerationReportLine> ReportLines
        {
            get
            {
                return this.reportLines;
            }
        }

        /// <summary>
        /// Is report empty? 
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.ReportLines.Count == 0;
            }
        }

        public void Reset()
        {
            // Clear old values
            this.ReportLines.Clear();
        }

        public void AddLine(string name)
        {
            // This is a new line
            this.ReportLines.Add(new LineGenerationReportLine(){ LineName = name });

            // Reset assumptions
            this.lastSectionName = null;
        }

        public void AddSection(string name)
        {
            // Skip a section with the same name as the last one
            if (lastSectionName != null && lastSectionName.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            this.lastSectionName = name;

            // Reuses the last row while its ElementNumber is an empty string, rather than
            // appending a new one.
            if (this.ReportLines.Count > 0
                && this.ReportLines.Last().ElementNumber == string.Empty)
            {
                this.ReportLines.Last().SectionName = name;
            }
            else
            {
                this.ReportLines.Add(new LineGenerationReportLine() { SectionName = name });
            }
        }

        public void AddElement(int number, double length, double cumulativeLength)
        {
            string num = number.ToString();
            // Lengths use two decimals in the current culture, e.g. 3.456 becomes "3.46".
            string len = length.ToString(@"0.00");
            string cum = cumulativeLength.ToString(@"0.00");

            if (this.ReportLines.Count > 0
                && this.ReportLines.Last().ElementNumber == string.Empty)
            {
                this.ReportLines.Last().ElementNumber = num;
                this.ReportLines.Last().ElementLength = len;
                this.ReportLines.Last().CumulativeLength = cum;
            }
            else
            {
                this.ReportLines.Add(new LineGenerationReportLine() { ElementNumber = num, ElementLength = len, CumulativeLength = cum });
            }
        }

        public void AddElementLabel(int number, string label)
        {
            string num = number.ToString();

            // Matches on the formatted number, so only the first row with that element gets the
            // label, and a number with no row is ignored.
            LineGenerationReportLine line = this.ReportLines.FirstOrDefault(l => l.ElementNumber == num);
            if (line != null)
            {
                line.AddElementLabel(label);
            }
        }
    }


}
