using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A definition to make a line of a particular length
    /// </summary>
    internal sealed class LineDef
    {
        private List<LineAttachment> attachments;           // Other lines attached to this line
        private List<Section> sections;                     // Set of sections for different elements on the line
        private MeshSpacer.MeshInfo defaultSpacingInfo;     // Default spacing info
        private Dictionary<string, double> featuresMap;     // Map of features on line to distances
        private bool isDefaultName;                         // Indicates if the anchor name is the default (line) name
        private PipelineDescription pipelineDescription;    // Pipeline description, for over-defined lines
        private List<Tuple<int, int>> cableSpans;           // Node spans of each cable of the pipeline
        private MeshSpacer.MeshRatio meshRatio;             // Mesh spacing indicator (coarse to fine)

        private static double RoundingTolerance = 0.01;

        /// <summary>
        /// Constructor
        /// </summary>
        public LineDef(string lineName,
                       string anchorName,
                       double? lineLength,
                       bool isConstantLength,
                       string firstAnchorName,
                       double firstAnchorX,
                       double? firstAnchorY,
                       double? firstAnchorZ,
                       string secondAnchorName,
                       double secondAnchorX,
                       double? secondAnchorY,
                       double? secondAnchorZ,
                       double startElementLength,
                       double? middleElementLength,
                       double? endElementLength,
                       double? topOffsetArea,
                       double? topOffsetZ,
                       double? bottomOffsetArea,
                       double? bottomOffsetZ,
                       double? topKStiffness,
                       double? topCStiffness,
                       MeshSpacer.MeshRatio meshSpacerMeshRatio)
        {
            this.LineName = lineName;

            // An empty or missing anchor name, or one equal to the line name ignoring case, marks
            // the anchor name as the default so the first added section can reformat it.
            if (anchorName == null || anchorName.Length < 1 || lineName.Equals(anchorName, StringComparison.OrdinalIgnoreCase))
            {
                this.isDefaultName = true;
                this.AnchorName = lineName;
            }
            else
            {
                this.isDefaultName = false;
                this.AnchorName = anchorName;
            }

            this.FirstAnchorName = firstAnchorName;
            this.SecondAnchorName = secondAnchorName;

            // Missing Y and Z coordinates are taken as zero; X is always required.
            this.ReferencePoint1 = new Vector3d(firstAnchorX, firstAnchorY ?? 0, firstAnchorZ ?? 0);
            this.ReferencePoint2 = new Vector3d(secondAnchorX, secondAnchorY ?? 0, secondAnchorZ ?? 0);
            // With no explicit length the line is exactly as long as the straight distance between
            // its anchors, so it is never over-defined.
            this.DesiredLength = lineLength ?? ReferencePoint1.Distance(ReferencePoint2);

            this.IsConstantLength = isConstantLength;

            // Element lengths, defaulting to the start element length
            this.StartElementLength = startElementLength;
            this.MiddleElementLength = middleElementLength ?? this.StartElementLength;
            this.EndElementLength = endElementLength ?? this.StartElementLength;

            // offsets and stiffnesses
            this.TopOffsetArea = topOffsetArea;
            this.TopOffsetZ = topOffsetZ;
            this.BottomOffsetArea = bottomOffsetArea;
            this.BottomOffsetZ = bottomOffsetZ;
            this.TopAxialStiffness = topKStiffness;
            this.TopBendingStiffness = topCStiffness;

            this.meshRatio = meshSpacerMeshRatio;

            // Prepare initial collections and map
            this.attachments = new List<LineAttachment>();
            this.sections = new List<Section>();
            this.featuresMap = new Dictionary<string, double>();

            // Anchors are registered as features at both ends so they receive node labels; a later
            // feature with the same name overwrites the distance.
            featuresMap[FirstAnchorName] = 0;
            featuresMap[SecondAnchorName] = DesiredLength;

            // Get spacing data. Note that we at this point don't know exactly how the line will be sized.
            this.defaultSpacingInfo = MeshSpacer.Estimate(
                                    this.DesiredLength,
                                    this.StartElementLength,
                                    this.MiddleElementLength,
                                    this.EndElementLength,
                                    this.meshRatio
                                );

            // No node or element numbers initially
            this.FirstNodeNumber = null;
            this.FirstElementNumber = null;

            // No cables initially
            this.FirstCableNumber = -1;
            // Minus one means no cables; AgeLineSections relies on this marker to decide whether
            // to bundle.
            this.CableCount = 0;
        }

        public string LineName { get; private set; }

        public string AnchorName { get; private set; }

        public string FirstAnchorName { get; private set; }

        public string SecondAnchorName { get; private set; }

        public Vector3d ReferencePoint1 { get; private set; }

        public Vector3d ReferencePoint2 { get; private set; }

        public double DesiredLength { get; private set; }

        public bool IsConstantLength { get; private set; }

        /// <summary>
        /// The first node number, if there is one, otherwise null
        /// </summary>
        public int? FirstNodeNumber { get; set; }

        /// <summary>
        /// The first element number, if there is one, otherwise null
        /// </summary>
        public int? FirstElementNumber { get; set; }

        public double? TopOffsetArea { get; set; }
        public double? TopOffsetZ { get; set; }
        public double? BottomOffsetArea { get; set; }
        public double? BottomOffsetZ { get; set; }
        public double? TopAxialStiffness { get; set; }
        public double? TopBendingStiffness { get; set; }

        public ReadOnlyCollection<LineAttachment> Attachments
        {
            get
            {
                return new ReadOnlyCollection<LineAttachment>(this.attachments);
            }
        }

        public ReadOnlyCollection<Section> Sections
        {
            get
            {
                return new ReadOnlyCollection<Section>(this.sections);
            }
        }

        public double StartElementLength { get; private set; }

        public double MiddleElementLength { get; private set; }

        public double EndElementLength { get; private set; }

        /// <summary>
        /// Indicates whether the length along the line is longer than the distance between
        /// the two reference points.
        /// </summary>
        public bool IsOverDefined
        {
            get
            {
                double dist = this.ReferencePoint1.Distance(this.ReferencePoint2);

                // The tolerance stops a length that differs from the anchor distance only by
                // rounding, for example 100.005 against 100.0, from being treated as over-defined.
                return this.DesiredLength > dist && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(this.DesiredLength, dist, RoundingTolerance);
            }
        }

        public int FirstCableNumber { get; private set; }
        public int CableCount { get; private set; }

        /// <summary>
        /// Calculates the number of nodes required to represent this line.
        /// </summary>
        /// <returns></returns>
        public int TotalRequiredNodeCount()
        {
            int sectionsCount = this.sections.Count;
            int total = 0;

            // Nodes are shared at section joins, so sections with 5, 4 and 3 nodes give 5 + 3 + 2
            // = 10 nodes.
            for (int i = 0; i < sectionsCount; ++i)
            {
                // Always count the node count of the first section.
                // Subsequent sections share their first node with the previous section,
                // thus remove the overlap by subtracting 1.

                int sectionCount = this.sections[i].NodeCount;
                if (i == 0)
                {
                    total = sectionCount;
                }
                else
                {
                    total += (sectionCount - 1);
                }
            }

            return total;
        }

        /// <summary>
        /// Calculates the total number of elements required to represent this line.
        /// </summary>
        /// <returns></returns>
        public int TotalRequiredElementCount()
        {
            int count = 0;

            foreach (Section section in this.sections)
            {
                count += section.ElementCount;
            }

            return count;
        }

        /// <summary>
        /// Feature map for this line
        /// </summary>
        public Dictionary<string, double> FeaturesMap
        {
            get
            {
                return new Dictionary<string, double>(this.featuresMap);
            }
        }

        /// <summary>
        /// Adds a section to the list of sections for this line.
        /// </summary>
        internal void AddSection(
            string sectionName,
            double startPosition,
            double? endPosition,
            double? startElementLength,
            double? middleElementLength,
            double? endElementLength,
            string entityGuid,
            List<string> setNames
        )
        {
            // The first added section reformats a default anchor name once, so that filler
            // sections created later carry a name distinct from the line itself.
            if (this.isDefaultName)
            {
                this.AnchorName = string.Format(LocalizeString.Localize(1907012737), this.AnchorName);
                this.isDefaultName = false;
            }

            // A null section name adds nothing, but the anchor name above has still been
            // reformatted.
            if (sectionName != null)
            {
                // Some logic here for defaults if one of these values is missing.
                if (startElementLength == null)
                {
                    startElementLength = this.StartElementLength;

                    if (middleElementLength == null)
                    {
                        middleElementLength = this.MiddleElementLength;
                    }
                }

                Section section = new Section(
                    sectionName,
                    startPosition,
                    endPosition,
                    startElementLength.Value,
                    middleElementLength,
                    endElementLength,
                    this.meshRatio,
                    entityGuid
                );

                if (setNames != null && setNames.Count > 0)
                {
                    section.AddSetNames(setNames);
                }

                this.sections.Add(section);
            }
        }

        /// <summary>
        /// Removes the section that matches the given name and start position
        /// </summary>
        /// <param name="sectionName">Section name</param>
        /// <param name="startPosition">Start position of the section</param>
        internal void RemoveSection(string sectionName, double startPosition)
        {
            // Section names are compared case-sensitively here, while start positions use the
            // comparer's default tolerance rather than RoundingTolerance.
            this.sections.RemoveAll(item => item.CableDefinitionName.Equals(sectionName) && BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(item.StartPosition, startPosition));
        }

        /// <summary>
        /// Resolves the sections so that they are ordered and cover the whole line without gaps.
        /// </summary>
        internal void CompleteSections()
        {
            // Negative positions must be resolved before sorting, otherwise a section given as -10
            // would sort to the front instead of near the end.
            ResolveNegativePositions();
            this.sections.Sort(CompareByStartPosition);
            // Open ends are resolved after sorting because a missing end takes the start of the
            // next section in order.
            ResolveOpenEnds();

            int count = this.sections.Count;

            // Start of line
            if (count < 1 || !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(this.sections[0].StartPosition, 0, RoundingTolerance))
            {
                if (FillGap(0))
                {
                    count++;
                }
            }
            else if (this.sections[0].StartPosition != 0)
            {
                // A start within tolerance of zero is snapped to exactly zero so the first section
                // begins on the anchor.
                this.sections[0].StartPosition = 0;
            }

            // Between sections
            for (int i = 1; i < count; ++i)
            {
                double previousEnd = this.sections[i - 1].EndPosition.Value;
                double start = this.sections[i].StartPosition;

                if (!BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(previousEnd, start, RoundingTolerance))
                {
                    if (FillGap(i))
                    {
                        count++;
                        // After an insert the loop index skips the new filler, since it already
                        // joins both neighbours exactly.
                        i++;
                    }
                }
                else if (previousEnd != start)
                {
                    // Ends within tolerance of the next start are snapped to it so neighbouring
                    // sections share one node position.
                    this.sections[i - 1].EndPosition = this.sections[i].StartPosition;
                }
            }

            // End of line
            if (!BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(this.sections[count - 1].EndPosition.Value, this.DesiredLength, RoundingTolerance))
            {
                // The end filler is appended at the current count, which FillGap treats as the
                // after-last case running to the desired length.
                FillGap(count);
            }
            else if (this.sections[count - 1].EndPosition.Value != this.DesiredLength)
            {
                this.sections[count - 1].EndPosition = this.DesiredLength;
            }
        }

        /// <summary>
        /// Null sections sort as if they started at zero.
        /// </summary>
        private static int CompareByStartPosition(Section first, Section second)
        {
            double firstStart = first == null ? 0 : first.StartPosition;
            double secondStart = second == null ? 0 : second.StartPosition;

            if (firstStart == secondStart)
            {
                return 0;
            }

            if (firstStart > secondStart)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Negative positions are measured back from the end of the line.
        /// </summary>
        private void ResolveNegativePositions()
        {
            int count = this.sections.Count;

            for (int i = 0; i < count; ++i)
            {
                if (this.sections[i].StartPosition < 0)
                {
                    // For a line of length 100, a start of -20 becomes 80.
                    this.sections[i].StartPosition = this.DesiredLength + this.sections[i].StartPosition;
                }

                if (this.sections[i].EndPosition.HasValue)
                {
                    if (this.sections[i].EndPosition.Value < 0)
                    {
                        this.sections[i].EndPosition = this.DesiredLength + this.sections[i].EndPosition.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns missing end positions and end element lengths.
        /// </summary>
        private void ResolveOpenEnds()
        {
            int count = this.sections.Count;

            for (int i = 0; i < count; ++i)
            {
                if (!this.sections[i].EndPosition.HasValue)
                {
                    // An open end runs to the next section's start, or to the line's end for the
                    // last section.
                    if (i < count - 1)
                    {
                        this.sections[i].EndPosition = this.sections[i + 1].StartPosition;
                    }
                    else
                    {
                        this.sections[i].EndPosition = this.DesiredLength;
                    }
                }

                if (!this.sections[i].EndElementLength.HasValue)
                {
                    if (i < count - 1)
                    {
                        // If the next section starts where this one ends, the element lengths are
                        // matched across the join; otherwise the filler gap gets a length from the
                        // default estimate.
                        if (BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(this.sections[i].EndPosition.Value, this.sections[i + 1].StartPosition, RoundingTolerance))
                        {
                            this.sections[i].EndElementLength = this.sections[i + 1].StartElementLength;
                        }
                        else
                        {
                            this.sections[i].EndElementLength = this.defaultSpacingInfo.ElementLengthAt(this.sections[i].EndPosition.Value);
                        }
                    }
                    else
                    {
                        // The last section's open end uses the line's end element length.
                        this.sections[i].EndElementLength = this.EndElementLength;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a default section in the gap before the section at the given index.
        /// </summary>
        /// <returns>True if a section was inserted</returns>
        private bool FillGap(int index)
        {
            int count = this.sections.Count;
            bool inserted = false;

            // The gap is only filled when it is longer than the tolerance, so gaps of 0.01 or less
            // return false and the caller does not advance its count.
            if (index == 0 && count == 0)
            {
                this.sections.Insert(0, new Section(this.AnchorName, 0, this.DesiredLength, this.StartElementLength, this.MiddleElementLength, this.EndElementLength, this.meshRatio));
                inserted = true;
            }
            else if (index == 0)
            {
                double end = this.sections[0].StartPosition;
                double endLength = this.sections[0].StartElementLength;
                // The filler's middle element length is sampled at the gap's midpoint from the
                // whole-line estimate; its ends match the adjoining sections so the mesh grades
                // smoothly.
                double middleLength = this.defaultSpacingInfo.ElementLengthAt(end / 2);

                if (0 < end && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(end, 0, RoundingTolerance))
                {
                    this.sections.Insert(0, new Section(this.AnchorName, 0, end, this.StartElementLength, middleLength, endLength, this.meshRatio));
                    inserted = true;
                }
            }
            else if (index < count)
            {
                double start = this.sections[index - 1].EndPosition.Value;
                double end = this.sections[index].StartPosition;
                double startLength = this.sections[index - 1].EndElementLength.Value;
                double middleLength = this.defaultSpacingInfo.ElementLengthAt((start + end) / 2);
                double endLength = this.sections[index].StartElementLength;

                if (start < end && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(start, end, RoundingTolerance))
                {
                    this.sections.Insert(index, new Section(this.AnchorName, start, end, startLength, middleLength, endLength, this.meshRatio));
                    inserted = true;
                }
            }
            else
            {
                double start = this.sections[index - 1].EndPosition.Value;
                double startLength = this.sections[index - 1].EndElementLength.Value;
                double middleLength = this.defaultSpacingInfo.ElementLengthAt((start + this.DesiredLength) / 2);

                if (start < this.DesiredLength && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(start, this.DesiredLength, RoundingTolerance))
                {
                    this.sections.Insert(index, new Section(this.AnchorName, start, this.DesiredLength, startLength, middleLength, this.EndElementLength, this.meshRatio));
                    inserted = true;
                }
            }

            return inserted;
        }

        /// <summary>
        /// Split the section containing the specified position into two.
        /// </summary>
        /// <param name="position"></param>
        public void SplitSection(double position)
        {
            // Positions at or beyond the line ends are ignored because they already sit on a
            // section boundary.
            if (position <= 0 || position >= this.DesiredLength)
            {
                return;
            }

            int count = this.sections.Count;

            for (int i = 0; i < count; ++i)
            {
                Section section = this.sections[i];

                // Already split here
                if (BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(position, section.StartPosition, RoundingTolerance)
                    || BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(position, section.EndPosition.Value, RoundingTolerance))
                {
                    return;
                }

                // Sections are expected in position order, so the first one ending past the
                // position is the one containing it.
                if (section.EndPosition > position)
                {
                    double offset = position - section.StartPosition;
                    // Both halves take the original mesh's element length at the split point as
                    // their shared end length, keeping spacing continuous. For a 100 long section
                    // split at 40, the middles are sampled at 20 and 70.
                    double splitLength = section.MeshInfo.ElementLengthAt(offset);
                    double firstMiddleLength = section.MeshInfo.ElementLengthAt(offset / 2);
                    double secondMiddleLength = section.MeshInfo.ElementLengthAt((section.Length + offset) / 2);

                    Section firstPart = new Section(section.CableDefinitionName, section.StartPosition, position, section.StartElementLength, firstMiddleLength, splitLength, this.meshRatio);
                    // Set names are copied to both halves so set membership is unchanged by the
                    // split.
                    firstPart.AddSetNames(section.SetNames);

                    Section secondPart = new Section(section.CableDefinitionName, position, section.EndPosition.Value, splitLength, secondMiddleLength, section.EndElementLength.Value, this.meshRatio);
                    secondPart.AddSetNames(section.SetNames);

                    this.sections[i] = firstPart;

                    if (i == count - 1)
                    {
                        this.sections.Add(secondPart);
                        return;
                    }

                    this.sections.Insert(i + 1, secondPart);
                    return;
                }
            }
        }

        internal void AddFeature(string featureName, string indexStr)
        {
            if (featureName == null || indexStr == null || featureName.Length < 1 || indexStr.Length < 1)
            {
                return;
            }

            double index;
            if (!BRANELORDoubleParser.TryParse(indexStr, out index))
            {
                return;
            }

            // Sanity check
            if (index < 0 || index > this.DesiredLength)
            {
                return;
            }

            // Split the section containing the index
            SplitSection(index);
            featuresMap[featureName] = index;
        }

        /// <summary>
        /// Attach another line to this one
        /// </summary>
        internal void AddAttachment(LineDef otherLine, LineAttachment.AttachmentKind kind, string attachmentName)
        {
            bool isAligned = IsAlignedWith(otherLine);
            this.attachments.Add(new LineAttachment(otherLine, kind, isAligned, attachmentName));
        }

        /// <summary>
        /// Determines if the other line lies along the same path as this line.
        /// </summary>
        internal bool IsAlignedWith(LineDef otherLine)
        {
            // An over-defined line and a straight one never count as aligned.
            if (this.IsOverDefined != otherLine.IsOverDefined)
            {
                return false;
            }

            if (this.IsOverDefined)
            {
                // Over-defined lines align only with lines of equal length whose anchors coincide,
                // either in the same order or reversed.
                if (!BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(this.DesiredLength - otherLine.DesiredLength, 0))
                {
                    return false;
                }

                double startToStart = this.ReferencePoint1.Distance(otherLine.ReferencePoint1);
                double endToEnd = this.ReferencePoint2.Distance(otherLine.ReferencePoint2);
                double startToEnd = this.ReferencePoint1.Distance(otherLine.ReferencePoint2);
                double endToStart = this.ReferencePoint2.Distance(otherLine.ReferencePoint1);

                if (!BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(startToStart + endToEnd, 0) && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(startToEnd + endToStart, 0))
                {
                    return false;
                }
            }
            else
            {
                // Identical anchors align at once, before any unit vector of a zero offset could
                // be taken.
                if (this.ReferencePoint1.AlmostEquals(otherLine.ReferencePoint1) && this.ReferencePoint2.AlmostEquals(otherLine.ReferencePoint2))
                {
                    return true;
                }

                Vector3d direction = (this.ReferencePoint1 - this.ReferencePoint2).UnitVector();
                Vector3d reverseDirection = direction * -1d;
                Vector3d otherDirection = (otherLine.ReferencePoint1 - otherLine.ReferencePoint2).UnitVector();

                if (!direction.AlmostEquals(otherDirection) && !reverseDirection.AlmostEquals(otherDirection))
                {
                    return false;
                }

                // The offset between the lines is measured from whichever anchor pair differs, and
                // must also lie along the line's direction, making the two lines collinear rather
                // than just parallel.
                if (!this.ReferencePoint1.AlmostEquals(otherLine.ReferencePoint1))
                {
                    Vector3d offsetDirection = (this.ReferencePoint1 - otherLine.ReferencePoint1).UnitVector();
                    if (!direction.AlmostEquals(offsetDirection) && !reverseDirection.AlmostEquals(offsetDirection))
                    {
                        return false;
                    }
                }
                else
                {
                    Vector3d offsetDirection = (this.ReferencePoint2 - otherLine.ReferencePoint2).UnitVector();
                    if (!direction.AlmostEquals(offsetDirection) && !reverseDirection.AlmostEquals(offsetDirection))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Split this line and an attached line at matching positions along the attachment.
        /// </summary>
        internal void SplitAlongAttachment(LineDef otherLine, SplitPattern.PatternKind kind, string firstKey, string secondKey, string thirdKey, string fourthKey)
        {
            // The attached line is matched by reference, not by name.
            LineAttachment attachment = this.attachments.Find(item => (object)item.Line == (object)otherLine);

            if (attachment == null)
            {
                return;
            }

            double offset = attachment.Offset;
            SplitPattern pattern = attachment.GetSplitPattern(kind, firstKey, secondKey, thirdKey, fourthKey);
            // Splits are limited to the overlap of both lines, taking the attachment offset into
            // account.
            double limit = Math.Min(this.DesiredLength, attachment.Line.DesiredLength - offset);

            double start = pattern.Start ?? 0;
            double end = pattern.End.HasValue ? Math.Min(pattern.End.Value, limit) : limit;

            for (double position = start; position < end; position += pattern.Step)
            {
                SplitSection(position);
                // The same physical point lies at position minus offset on the other line;
                // out-of-range results are ignored by SplitSection.
                otherLine.SplitSection(position - offset);
            }
        }

        /// <summary>
        /// Map a given distance along the line to the element number there.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns>Element number, or -1</returns>
        public int DistanceToElementNumber(double distance)
        {
            foreach (Section section in this.sections)
            {
                // Only sections belonging to this line are searched, and the first whose end
                // reaches the distance wins, so a distance on a boundary maps into the earlier
                // section.
                if (section.BelongsTo(this))
                {
                    if (section.EndPosition.Value >= distance)
                    {
                        return section.ElementNumberAt(distance);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Log line details
        /// </summary>
        /// <param name="solverModel"></param>
        /// <param name="report"></param>
        internal void LogLineDetails(IModelDescription solverModel, LineGenerationReport report)
        {
            report.AddLine(this.LineName);

            double rollingTotal = 0;

            foreach (Section section in this.Sections.Where(item => item.BelongsTo(this)))
            {
                report.AddSection(section.CableDefinitionName);

                // Cumulative lengths restart from the section's start position for each section so
                // rounding in element lengths does not build up across sections.
                double runningTotal = rollingTotal;

                for (int index = 0; index < section.ElementCount; ++index)
                {
                    int elementNumber = index + section.StartingElementNumber.Value;
                    double length = section.MeshInfo.NodePositions.ElementAt(index + 1) - section.MeshInfo.NodePositions.ElementAt(index);

                    runningTotal += length;

                    report.AddElement(elementNumber, length, runningTotal);
                }

                rollingTotal += section.Length;
            }

            // Output all element labels as well.
            Dictionary<string, int> labels = solverModel.GetElementLabels();

            if (labels != null)
            {
                foreach (KeyValuePair<string, int> kvp in labels)
                {
                    report.AddElementLabel(kvp.Value, kvp.Key);
                }
            }
        }

        /// <summary>
        /// Create the actual elements for this line in the model
        /// </summary>
        /// <param name="solverModel"></param>
        /// <param name="modelCounts"></param>
        internal void AgeLine(IModelDescription solverModel, ModelCountTracker modelCounts)
        {
            // Use tracker to ensure we compose our lines with unique sequences of node and element numbers
            if (modelCounts == null)
            {
                return;
            }

            // Node and element blocks are reserved in one call each so the whole line uses
            // contiguous numbers.
            this.FirstNodeNumber = modelCounts.GetNextNodeNumber(this.TotalRequiredNodeCount());
            this.FirstElementNumber = modelCounts.GetNextElementNumber(this.TotalRequiredElementCount());

            // Create the pipeline cables, if the line is longer than the distance between its points.
            if (this.IsOverDefined)
            {
                this.pipelineDescription = DetermineDefinedPipeSplitting(solverModel);
                this.CableCount = this.pipelineDescription.NumCables;
                this.FirstCableNumber = modelCounts.GetNextCableNumber(this.CableCount);
                this.cableSpans = this.pipelineDescription.GetCableSpans(this.FirstNodeNumber.Value);

                for (int i = 0; i < this.CableCount; ++i)
                {
                    solverModel.AddCable(this.FirstCableNumber + i, this.cableSpans[i].Item1, this.cableSpans[i].Item2, this.pipelineDescription.GetNodeSpacing(i));
                }
            }

            // Create line elements, with whatever sections we are told about
            int currentNode = this.FirstNodeNumber.Value;
            int currentElement = this.FirstElementNumber.Value;
            double rollingTotal = 0;
            Dictionary<string, int> sectionBegins = new Dictionary<string, int>();
            Dictionary<string, int> sectionEnds = new Dictionary<string, int>();

            List<Section> countingSections = this.Sections.Where(item => item.BelongsTo(this)).ToList();

            for (int subsectionIndex = 0; subsectionIndex < countingSections.Count; ++subsectionIndex)
            {
                bool isStarting = subsectionIndex == 0;
                bool isEnding = subsectionIndex == countingSections.Count - 1;
                Section aSection = countingSections[subsectionIndex];

                // Pipeline meshing is used only when the pipeline description reported no problem;
                // otherwise the section falls back to plain line meshing.
                if (this.IsOverDefined && this.pipelineDescription.Problem == PipelineProblem.None)
                {
                    aSection.AgePipeline(solverModel, this, rollingTotal, currentNode, currentElement, isStarting, isEnding);
                }
                else
                {
                    aSection.AgeLine(solverModel, this, rollingTotal, currentNode, currentElement, isStarting, isEnding);
                }

                // Used to sort out parent objects after
                solverModel.AddOrUpdateSetDefinition(aSection.CableDefinitionName, currentElement, currentElement + (aSection.ElementCount - 1));
                foreach (string setName in aSection.SetNames)
                {
                    solverModel.AddOrUpdateSetDefinition(setName, currentElement, currentElement + (aSection.ElementCount - 1));
                }

                // For labels at the end
                if (!sectionBegins.ContainsKey(aSection.CableDefinitionName))
                {
                    sectionBegins.Add(aSection.CableDefinitionName, currentElement);
                }

                if (!sectionEnds.ContainsKey(aSection.CableDefinitionName))
                {
                    sectionEnds.Add(aSection.CableDefinitionName, currentElement + (aSection.ElementCount - 1));
                }
                else
                {
                    sectionEnds[aSection.CableDefinitionName] = currentElement + (aSection.ElementCount - 1);
                }

                // Keep track of our progress
                rollingTotal += aSection.Length;
                // Every section after the first shares its starting node with the previous one, so
                // one fewer node is advanced.
                currentNode += aSection.NodeCount - (isStarting ? 0 : 1);
                currentElement += aSection.ElementCount;
            }

            // Add labels for each type
            foreach (string name in sectionBegins.Keys)
            {
                solverModel.AddElementLabel(name + LocalizeString.Localize(1907012791), sectionBegins[name]);
                solverModel.AddElementLabel(name + LocalizeString.Localize(1907012772), sectionEnds[name]);
            }

            // Direct element, with properties only if all of them are defined
            if (this.TopOffsetArea.HasValue
                && this.TopOffsetZ.HasValue
                && this.BottomOffsetArea.HasValue
                && this.BottomOffsetZ.HasValue
                && this.TopAxialStiffness.HasValue
                && this.TopBendingStiffness.HasValue)
            {
                solverModel.AddElementDirect(this.FirstElementNumber.Value, this.FirstNodeNumber.Value, this.FirstNodeNumber.Value + 1, null,
                                             this.TopOffsetArea, this.TopOffsetZ, this.BottomOffsetArea, this.BottomOffsetZ,
                                             this.TopAxialStiffness, this.TopBendingStiffness);
            }
            else
            {
                solverModel.AddElementDirect(this.FirstElementNumber.Value, this.FirstNodeNumber.Value, this.FirstNodeNumber.Value + 1);
            }

            // The first element is generated with increment 1 to cover every element of the line.
            solverModel.AddElementsGenerate(this.FirstElementNumber.Value, this.TotalRequiredElementCount(), 1);
            solverModel.AddOrUpdateSetDefinition(this.LineName, this.FirstElementNumber.Value, this.FirstElementNumber.Value + (this.TotalRequiredElementCount() - 1));

            // The line's own begin and end labels are skipped when a section already has the
            // line's name, avoiding duplicate labels.
            if (!sectionBegins.ContainsKey(this.LineName))
            {
                solverModel.AddElementLabel(this.LineName + LocalizeString.Localize(1907012791), this.FirstElementNumber.Value);
                solverModel.AddElementLabel(this.LineName + LocalizeString.Localize(1907012772), this.FirstElementNumber.Value + (this.TotalRequiredElementCount() - 1));
            }

            // Add feature labels as well
            foreach (string featureName in this.FeaturesMap.Keys)
            {
                int featureNodeNumber = FindNode(this.FeaturesMap[featureName]);
                solverModel.AddNodeLabel(featureName, featureNodeNumber);

                // Begin and end labels are added only for features not at either end of the line.
                if (featureNodeNumber != this.FirstNodeNumber && featureNodeNumber != this.FirstNodeNumber + (this.TotalRequiredNodeCount() - 1))
                {
                    int offset = featureNodeNumber - this.FirstNodeNumber.Value;
                    // The labels name the elements just before and just after the feature.
                    solverModel.AddElementLabel(featureName + LocalizeString.Localize(1907012816), this.FirstElementNumber.Value - 1 + offset);
                    solverModel.AddElementLabel(featureName + LocalizeString.Localize(1907012830), this.FirstElementNumber.Value + offset);
                }
            }
        }

        /// <summary>
        /// Map a given element number to a given cable in a line. Also reports the spacing of the element.
        /// </summary>
        /// <param name="elementNumber"></param>
        /// <param name="isExtremity"></param>
        /// <param name="estimatedSpacing"></param>
        /// <param name="spacing"></param>
        /// <returns>Cable number, or -1</returns>
        internal int MapElementNumberToCurrentElement(int elementNumber, out bool isExtremity, double estimatedSpacing, out double spacing)
        {
            spacing = estimatedSpacing;
            isExtremity = false;

            // Spacing is reduced by each earlier cable's node spacing until the cable containing
            // the element is found; spans include both ends, which count as extremities.
            for (int i = 0; i < this.cableSpans.Count; ++i)
            {
                if (elementNumber >= this.cableSpans[i].Item1 && elementNumber <= this.cableSpans[i].Item2)
                {
                    if (elementNumber == this.cableSpans[i].Item1 || elementNumber == this.cableSpans[i].Item2)
                    {
                        isExtremity = true;
                    }

                    return this.FirstCableNumber + i;
                }

                spacing = spacing - this.pipelineDescription.GetNodeSpacing(i);
            }

            return -1;
        }

        /// <summary>
        /// Map the physically desired line into what is actually needed on a
        /// pipeline by pipeline basis.
        /// </summary>
        PipelineDescription DetermineDefinedPipeSplitting(IModelDescription forModel)
        {
            // Descriptions of each section
            List<PipelineDescription.PipeDescription> definitions = new List<PipelineDescription.PipeDescription>();

            // Descriptions after merging neighbouring sections
            List<PipelineDescription.PipeDescription> passes = new List<PipelineDescription.PipeDescription>();

            List<double> aggregatedNodes = new List<double>();

            // Keep track of numbers as we work
            bool isVeryFirstCase = true;
            double runningLength = 0;

            foreach (Section section in this.sections)
            {
                // Empty or zero-length sections add no nodes and no pipe description.
                if (section.Length <= 0 || section.ElementCount < 1)
                {
                    continue;
                }

                // The aggregated nodes contains all node positions. Since the end of one section is the same as
                // the start of the next, skip the first node position after the first section.
                for (int i = isVeryFirstCase ? 0 : 1; i < section.MeshInfo.NodePositions.Count; ++i)
                {
                    aggregatedNodes.Add(section.MeshInfo.NodePositions[i] + runningLength);
                }

                isVeryFirstCase = false;

                // Prepare for next loop / end
                runningLength += section.Length;

                HashSet<string> setNames = new HashSet<string>();
                setNames.Add(section.CableDefinitionName);

                if (section.SetNames != null)
                {
                    foreach (string setName in section.SetNames)
                    {
                        setNames.Add(setName);
                    }
                }

                // The weight lookup covers the section name, its set names and the line name, with
                // duplicates removed by the set.
                setNames.Add(this.LineName);

                // Determine what submerged weight there is along this section.
                double apparentWeight = forModel.GetApparentCableSectionWeight(setNames, section.Length);

                // Create a descriptor for this representation.
                definitions.Add(new PipelineDescription.PipeDescription(apparentWeight, section.Length, section.ElementCount));
            }

            // Compute the fully aggregated sections
            PipelineDescription.PipeDescription last = null;

            foreach (PipelineDescription.PipeDescription definition in definitions)
            {
                // A new pass starts only when the weight changes sign between non-zero weights,
                // both neighbours have at least two elements and the line is not constant-length;
                // otherwise the section merges into the previous pass.
                bool weightLimit = last != null && (definition.ApparentWeight == 0 || last.ApparentWeight == 0);
                bool elementLimit = last != null && (definition.ElementCount < 2 || last.ElementCount < 2);
                bool typeLimit = last != null && ((definition.ApparentWeight <= 0 && last.ApparentWeight > 0) || (definition.ApparentWeight > 0 && last.ApparentWeight <= 0));

                if (last == null || (typeLimit && !weightLimit && !elementLimit && !this.IsConstantLength))
                {
                    // First time around or if the sign of the weight changes
                    last = new PipelineDescription.PipeDescription(definition);
                    passes.Add(last);
                }
                else
                {
                    last.Merge(definition);
                }
            }

            double minHeight = 0;
            double maxHeight = 0;
            bool hasSeabed = forModel.HaveSeabed(out minHeight, out maxHeight);

            return new PipelineDescription(this.ReferencePoint1, this.ReferencePoint2, passes, aggregatedNodes, hasSeabed, minHeight, maxHeight);
        }

        /// <summary>
        /// Goes through all the attachments of the line, and bundles the cables of the attached lines.
        /// </summary>
        /// <param name="forModel">Model to which we are applying the simulation</param>
        /// <param name="numbersTracker">Node and element tracker</param>
        public void AgeLineSections(IModelDescription forModel, ModelCountTracker numbersTracker)
        {
            if (this.Attachments.Count < 1)
            {
                return;
            }

            List<int> lineCables = null;

            // Bundling applies only when this line has cables, and only when at least one attached
            // line also does.
            if (this.FirstCableNumber != -1)
            {
                lineCables = new List<int>();
                lineCables.Add(this.FirstCableNumber);
            }

            foreach (LineAttachment attachment in this.Attachments)
            {
                attachment.Age(forModel, numbersTracker, this);

                if (lineCables != null && attachment.Line.FirstCableNumber != -1)
                {
                    lineCables.Add(attachment.Line.FirstCableNumber);
                }
            }

            if (lineCables != null && lineCables.Count > 1)
            {
                forModel.AddCableBundle(lineCables);
            }
        }

        /// <summary>
        /// Determines if the line is a valid geometric line
        /// </summary>
        /// <returns>True if the line length is valid.</returns>
        public bool IsGeometricallyValid()
        {
            string reportReason = string.Empty;
            return IsGeometricallyValid(ref reportReason);
        }

        /// <summary>
        /// Determines if the line is a valid geometric line.
        /// </summary>
        /// <param name="reportReason">If the line is invalid, this explains why.</param>
        /// <returns>True if the line's undeformed geometry is valid.</returns>
        public bool IsGeometricallyValid(ref string reportReason)
        {
            // Has positive specified length
            if (DesiredLength <= 0)
            {
                reportReason = LocalizeString.Localize(1907012811);
                return false;
            }

            // Has physically valid length
            double distanceBetweenPoints = ReferencePoint1.Distance(ReferencePoint2);

            // A length shorter than the anchor distance by more than the tolerance cannot span the
            // anchors.
            if (DesiredLength < distanceBetweenPoints && !BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(distanceBetweenPoints, DesiredLength, 0.01))
            {
                reportReason = LocalizeString.Localize(1907012842);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports any problems with this line's definitions
        /// </summary>
        /// <returns>List of problems.</returns>
        internal List<string> ReportProblems()
        {
            List<string> problems = new List<string>();

            string reportReason = string.Empty;
            if (!IsGeometricallyValid(ref reportReason))
            {
                string msg = string.Format(LocalizeString.Localize(1907012650), LineName, reportReason);
                problems.Add(msg);
            }

            // Problems with pipeline
            if (this.pipelineDescription != null && this.pipelineDescription.Problem != PipelineProblem.None)
            {
                problems.Add(string.Format(LocalizeString.Localize(1907012727), LineName, BRANELOR.Cyrarex.Util.EnumHelper.GetEnumDescription(this.pipelineDescription.Problem)));
            }

            // Problems with sections
            foreach (Section section in this.sections)
            {
                problems.AddRange(section.ReportProblems(this));
            }

            return problems;
        }

        internal Vector3d Position(double distance)
        {
            // This needs the pipeline description built by AgeLine for an over-defined line.
            return this.pipelineDescription.Position(distance);
        }

        #region Members the line parser (LinesDefs) calls

        private readonly List<LineConnection> connections = new List<LineConnection>();

        internal string GetLineName()
        {
            return this.LineName;
        }

        internal List<LineSection> GetSections()
        {
            return this.sections.Cast<LineSection>().ToList();
        }

        /// <summary>
        /// Adds a section of material (a *LINE_DEF PROJECT_ID group): named by its section name,
        /// else by its project, with its material ids as set names.
        /// </summary>
        internal void UpdateMaterialSection(string projectId, double start, double? end, double? outerDiameter, double? innerDiameter,
                                            double? density, string sectionName, List<string> materialIds)
        {
            this.AddSection(sectionName ?? projectId, start, end, null, null, null, null, new List<string>(materialIds ?? new List<string>()));
            Section added = this.sections.LastOrDefault();
            if (added != null)
            {
                added.ProjectName = projectId;
                added.NominalDiameter = outerDiameter;
                added.InnerDiameter = innerDiameter;
                added.Density = density;
            }
        }

        internal void FinalizeLine()
        {
            this.CompleteSections();
        }

        /// <summary>A *MATERIAL_DEF_MANS property of the line: nothing in the model description reads it.</summary>
        internal void UpdateMaterialProperty(string property, string value)
        {
        }

        internal void ConnectLine(LineDef otherLine, LineConnection.ConnectionType type, string connectionName)
        {
            this.connections.Add(new LineConnection(otherLine, type, connectionName));
        }

        /// <summary>
        /// Attaches another line at the named position (a feature of this line), with the spring's
        /// stiffness and damping as given.
        /// </summary>
        internal void AddAttachment(LineDef otherLine, LineAttachment.AttachmentKind kind, string attachmentName, string position, string stiffness, string damping)
        {
            this.AddAttachment(otherLine, kind, attachmentName);
            LineAttachment attachment = this.attachments[this.attachments.Count - 1];
            attachment.SetOffset(this);
            attachment.Stiffness = stiffness;
            attachment.Damping = damping;
            this.AddFeature(attachmentName, position);
        }

        /// <summary>A line is generated when its geometry is valid and its sections are laid out.</summary>
        internal bool GetIsFlaggedForGeneration()
        {
            return this.IsGeometricallyValid() && this.sections.Count > 0;
        }

        /// <summary>First pass: numbers and meshes the line.</summary>
        internal void LineDefUpdateLine(IModelDescription solverModel, ModelCountTracker modelCounts)
        {
            this.AgeLine(solverModel, modelCounts);
        }

        /// <summary>
        /// Second pass, once every line has its numbers: ties attached lines and bundles their
        /// cables, and joins the end of this line to the start of each connected line.
        /// </summary>
        internal void LineDefInitModDesc(IModelDescription solverModel, ModelCountTracker modelCounts)
        {
            this.AgeLineSections(solverModel, modelCounts);
            foreach (LineConnection connection in this.connections)
            {
                if (this.FirstNodeNumber.HasValue && connection.Line.FirstNodeNumber.HasValue)
                {
                    solverModel.AddNodeEquivalent(this.FirstNodeNumber.Value + this.TotalRequiredNodeCount() - 1, connection.Line.FirstNodeNumber.Value);
                }
            }
        }

        internal void PopulateGenerateReport(IModelDescription solverModel, LineGenerationReport report)
        {
            this.LogLineDetails(solverModel, report);
        }

        internal List<string> GetErrors()
        {
            return this.ReportProblems();
        }

        /// <summary>The number of the node nearest to the given distance along the line, or -1.</summary>
        internal int FindNode(double distance)
        {
            if (!this.FirstNodeNumber.HasValue)
            {
                return -1;
            }
            int node = this.FirstNodeNumber.Value;
            bool first = true;
            foreach (Section section in this.sections.Where(item => item.BelongsTo(this)))
            {
                MeshSpacer.MeshInfo info = section.MeshInfo;
                if (info == null)
                {
                    continue;
                }
                if (distance <= section.EndPosition.Value + RoundingTolerance)
                {
                    double local = distance - section.StartPosition;
                    int index = 0;
                    for (int i = 1; i < info.NumNodes; i++)
                    {
                        if (Math.Abs(info.NodePositions[i] - local) < Math.Abs(info.NodePositions[index] - local))
                        {
                            index = i;
                        }
                    }
                    return first ? node + index : node + index - 1;
                }
                node += info.NumNodes - (first ? 0 : 1);
                first = false;
            }
            return -1;
        }

        #endregion

        #region Members the segmented-cable modeller (TransModeler, MeshedLine) calls

        internal string GetName()
        {
            return this.LineName;
        }

        internal double GetLineDistance()
        {
            return this.DesiredLength;
        }

        internal Vector3d GetFromPoint()
        {
            return this.ReferencePoint1;
        }

        internal Vector3d GetToPoint()
        {
            return this.ReferencePoint2;
        }

        internal Vector3d ModelPointAt(double distance)
        {
            return this.Position(distance);
        }

        /// <summary>The cable holding the node, whether the node ends a cable, and its distance along the cable.</summary>
        internal int FindLine(int node, out bool isKnuckle, double distance, out double distanceOnCable)
        {
            return this.MapElementNumberToCurrentElement(node, out isKnuckle, distance, out distanceOnCable);
        }

        #endregion
    }
}
