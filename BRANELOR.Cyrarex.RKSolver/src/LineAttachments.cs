using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Another line held to a line (*MATERIAL_DEF CLAMP / HINGE / SPRING). The attached line starts
    /// at <see cref="Offset"/> along the owning line when the two are aligned.
    /// </summary>
    internal sealed class LineAttachment
    {
        public enum AttachmentKind
        {
            Clamp,
            Hinge,
            Spring
        }

        public LineAttachment(LineDef line, AttachmentKind kind, bool isAligned, string name)
        {
            Line = line;
            Kind = kind;
            IsAligned = isAligned;
            Name = name;
        }

        public LineDef Line { get; private set; }
        public AttachmentKind Kind { get; private set; }
        public bool IsAligned { get; private set; }
        public string Name { get; private set; }
        public string Stiffness { get; set; }
        public string Damping { get; set; }

        /// <summary>Distance along the owning line at which the attached line starts (0 unless aligned).</summary>
        public double Offset { get; private set; }

        internal void SetOffset(LineDef owner)
        {
            Offset = 0;
            if (IsAligned && !owner.ReferencePoint1.AlmostEquals(owner.ReferencePoint2))
            {
                Vector3d direction = (owner.ReferencePoint2 - owner.ReferencePoint1).UnitVector();
                Offset = (Line.ReferencePoint1 - owner.ReferencePoint1).DotProduct(direction);
            }
        }

        /// <summary>
        /// The split positions given as text: from firstKey to secondKey (either may be empty), by
        /// the step thirdKey (Spacing) or into thirdKey equal parts (Count). fourthKey is not used.
        /// </summary>
        public SplitPattern GetSplitPattern(SplitPattern.PatternKind kind, string firstKey, string secondKey, string thirdKey, string fourthKey)
        {
            double value;
            double? start = BRANELORDoubleParser.TryParse(firstKey, out value) ? value : (double?)null;
            double? end = BRANELORDoubleParser.TryParse(secondKey, out value) ? value : (double?)null;
            double step = BRANELORDoubleParser.TryParse(thirdKey, out value) && value > 0 ? value : Line.DesiredLength;
            if (kind == SplitPattern.PatternKind.Count)
                step = ((end ?? Line.DesiredLength) - (start ?? 0)) / Math.Max(1, Math.Round(step));
            return new SplitPattern(kind, start, end, step > 0 ? step : Line.DesiredLength);
        }

        /// <summary>
        /// Ties the attached line to the owner at the attachment's feature: the nodes there on the
        /// two lines are made equivalent.
        /// </summary>
        public void Age(IModelDescription model, ModelCountTracker tracker, LineDef owner)
        {
            double distance;
            if (Name == null || !owner.FeaturesMap.TryGetValue(Name, out distance))
                return;
            int ownerNode = owner.FindNode(distance);
            int otherNode = Line.FindNode(distance - Offset);
            if (ownerNode >= 0 && otherNode >= 0)
                model.AddNodeEquivalent(ownerNode, otherNode);
        }
    }

    /// <summary>Positions at which two attached lines are split alike.</summary>
    internal sealed class SplitPattern
    {
        public enum PatternKind
        {
            Spacing,
            Count
        }

        public SplitPattern(PatternKind kind, double? start, double? end, double step)
        {
            Kind = kind;
            Start = start;
            End = end;
            Step = step;
        }

        public PatternKind Kind { get; private set; }
        public double? Start { get; private set; }
        public double? End { get; private set; }
        public double Step { get; private set; }
    }

    /// <summary>A line's end joined to another line (*MATERIAL_DEF LINE_NAME / CONNECTED_LINE).</summary>
    internal sealed class LineConnection
    {
        public enum ConnectionType
        {
            Standard,
            Rigid
        }

        public LineConnection(LineDef line, ConnectionType type, string name)
        {
            Line = line;
            Type = type;
            Name = name;
        }

        public LineDef Line { get; private set; }
        public ConnectionType Type { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>One option of a project definition (*PROJECT_DEF): a length of material.</summary>
    internal sealed class MaterialOption
    {
        private readonly string projectId;
        private readonly double length;
        private readonly double? outerDiameter;
        private readonly double? innerDiameter;
        private readonly double? density;
        private readonly List<string> relevantIds;

        public MaterialOption(string projectId, double length, double? outerDiameter, double? innerDiameter, double? density, IEnumerable<string> relevantIds)
        {
            this.projectId = projectId;
            this.length = length;
            this.outerDiameter = outerDiameter;
            this.innerDiameter = innerDiameter;
            this.density = density;
            // A copy: the parser clears its list after each option.
            this.relevantIds = new List<string>(relevantIds ?? Enumerable.Empty<string>());
        }

        public string GetProjectId() { return projectId; }
        public string GetName() { return projectId; }
        public double GetLength() { return length; }
        public double? GetOuterDiameter() { return outerDiameter; }
        public double? GetInnerDiameter() { return innerDiameter; }
        public double? GetDensity() { return density; }
        public List<string> GetRelevantIds() { return relevantIds; }
    }

    /// <summary>Why the cables of an over-defined line could not be laid out.</summary>
    internal enum PipelineProblem
    {
        None,
        NoSections
    }

    /// <summary>
    /// The cables (passes) that an over-defined line is split into, laid between its two anchors.
    /// </summary>
    internal sealed class PipelineDescription
    {
        /// <summary>A stretch of pipe of one apparent weight.</summary>
        internal sealed class PipeDescription
        {
            public PipeDescription(double apparentWeight, double length, int elementCount)
            {
                ApparentWeight = apparentWeight;
                Length = length;
                ElementCount = elementCount;
            }

            public PipeDescription(PipeDescription other)
                : this(other.ApparentWeight, other.Length, other.ElementCount)
            {
            }

            /// <summary>Weight per length, averaged over the merged stretches.</summary>
            public double ApparentWeight { get; private set; }
            public double Length { get; private set; }
            public int ElementCount { get; private set; }

            public void Merge(PipeDescription other)
            {
                double total = Length + other.Length;
                ApparentWeight = total > 0 ? (ApparentWeight * Length + other.ApparentWeight * other.Length) / total : ApparentWeight;
                Length = total;
                ElementCount += other.ElementCount;
            }
        }

        private readonly Vector3d start;
        private readonly Vector3d end;
        private readonly List<PipeDescription> passes;

        public PipelineDescription(Vector3d start, Vector3d end, List<PipeDescription> passes, List<double> nodePositions,
                                   bool hasSeabed, double seabedSlope, double seabedDirection)
        {
            this.start = start;
            this.end = end;
            this.passes = passes ?? new List<PipeDescription>();
            Problem = this.passes.Count == 0 ? PipelineProblem.NoSections : PipelineProblem.None;
        }

        public PipelineProblem Problem { get; private set; }

        public int NumCables
        {
            get { return passes.Count; }
        }

        /// <summary>The first and last node of each cable, numbered on from firstNode.</summary>
        public List<Tuple<int, int>> GetCableSpans(int firstNode)
        {
            List<Tuple<int, int>> spans = new List<Tuple<int, int>>();
            int node = firstNode;
            foreach (PipeDescription pass in passes)
            {
                spans.Add(Tuple.Create(node, node + pass.ElementCount));
                node += pass.ElementCount;
            }
            return spans;
        }

        /// <summary>The length of cable i.</summary>
        public double GetNodeSpacing(int cable)
        {
            return passes[cable].Length;
        }

        /// <summary>The place at a distance along the pipeline, taken on the chord between the anchors.</summary>
        public Vector3d Position(double distance)
        {
            double total = passes.Sum(p => p.Length);
            double fraction = total > 0 ? distance / total : 0;
            return start + (end - start) * fraction;
        }
    }
}
