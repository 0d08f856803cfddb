using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// What the line parser reads of a section of a line: where it lies, the project it refers to
    /// and its material.
    /// </summary>
    internal interface LineSection
    {
        string GetProjectName();
        string GetSectionId();
        double GetStart();
        double? GetEnd();
        IEnumerable<string> GetMaterialIds();
        double? GetNominalDiameter();
        double? GetDensity();
    }

    /// <summary>
    /// A stretch of a line meshed with its own element lengths. Positions are distances along the
    /// line; a missing end runs to the next section (see LineDef.CompleteSections).
    /// </summary>
    internal sealed class Section : LineSection
    {
        private readonly List<string> setNames = new List<string>();
        private readonly MeshSpacer.MeshRatio meshRatio;
        private double? middleElementLength;
        private LineDef owner;

        /// <param name="entityGuid">The section's entity id: nothing reads it.</param>
        public Section(string name, double startPosition, double? endPosition, double startElementLength,
                       double? middleElementLength, double? endElementLength, MeshSpacer.MeshRatio meshRatio, string entityGuid = null)
        {
            CableDefinitionName = name;
            StartPosition = startPosition;
            EndPosition = endPosition;
            StartElementLength = startElementLength;
            this.middleElementLength = middleElementLength;
            EndElementLength = endElementLength;
            this.meshRatio = meshRatio;
        }

        public string CableDefinitionName { get; private set; }
        public double StartPosition { get; set; }
        public double? EndPosition { get; set; }
        public double StartElementLength { get; private set; }
        public double? EndElementLength { get; set; }

        /// <summary>The project definition this section refers to, if any, and its material.</summary>
        public string ProjectName { get; set; }
        public double? NominalDiameter { get; set; }
        public double? InnerDiameter { get; set; }
        public double? Density { get; set; }

        /// <summary>First element number of the section, once the line is aged.</summary>
        public int? StartingElementNumber { get; private set; }

        public double Length
        {
            get { return (EndPosition ?? StartPosition) - StartPosition; }
        }

        /// <summary>
        /// Node positions from the section's start, graded from the start to the end element length.
        /// Null while the section has no length.
        /// </summary>
        public MeshSpacer.MeshInfo MeshInfo
        {
            get
            {
                if (Length <= 0)
                    return null;
                return MeshSpacer.Estimate(Length, StartElementLength, middleElementLength ?? StartElementLength,
                                           EndElementLength ?? StartElementLength, meshRatio);
            }
        }

        public int NodeCount
        {
            get { MeshSpacer.MeshInfo info = MeshInfo; return info == null ? 0 : info.NumNodes; }
        }

        public int ElementCount
        {
            get { MeshSpacer.MeshInfo info = MeshInfo; return info == null ? 0 : info.NumElements; }
        }

        public List<string> SetNames
        {
            get { return setNames; }
        }

        public void AddSetNames(IEnumerable<string> names)
        {
            if (names != null)
                setNames.AddRange(names.Where(n => !setNames.Contains(n)));
        }

        /// <summary>A section belongs to the line that aged it, or to any line before it is aged.</summary>
        public bool BelongsTo(LineDef line)
        {
            return owner == null || owner == line;
        }

        /// <summary>The element holding the given distance along the line.</summary>
        public int ElementNumberAt(double distance)
        {
            MeshSpacer.MeshInfo info = MeshInfo;
            if (info == null || !StartingElementNumber.HasValue)
                return -1;
            double local = distance - StartPosition;
            int index = 0;
            while (index < info.NumElements - 1 && info.NodePositions[index + 1] <= local)
                index++;
            return StartingElementNumber.Value + index;
        }

        /// <summary>
        /// Adds the section's nodes on the straight line between the line's anchors. The first
        /// node is shared with the previous section unless this is the first section.
        /// </summary>
        public void AgeLine(IModelDescription model, LineDef line, double rollingTotal, int firstNode, int firstElement,
                            bool isStarting, bool isEnding)
        {
            Age(line, firstElement);
            Vector3d direction = (line.ReferencePoint2 - line.ReferencePoint1).UnitVector();
            ForEachNode(line, rollingTotal, firstNode, isStarting, (node, distance) =>
            {
                Vector3d p = line.ReferencePoint1 + direction * distance;
                model.AddNodeDirect(node, p.x, p.y, p.z, 0);
            });
        }

        /// <summary>
        /// Adds the section's nodes on the cables of an over-defined line: cable ends at their
        /// place on the pipeline, other nodes as distances along their cable.
        /// </summary>
        public void AgePipeline(IModelDescription model, LineDef line, double rollingTotal, int firstNode, int firstElement,
                                bool isStarting, bool isEnding)
        {
            Age(line, firstElement);
            ForEachNode(line, rollingTotal, firstNode, isStarting, (node, distance) =>
            {
                bool isExtremity;
                double along;
                int cable = line.MapElementNumberToCurrentElement(node, out isExtremity, distance, out along);
                if (cable < 0 || isExtremity)
                {
                    Vector3d p = line.Position(distance);
                    model.AddNodeDirect(node, p.x, p.y, p.z, 0);
                }
                else
                {
                    model.AddNodeCurvDirect(node, cable, along);
                }
            });
        }

        private void Age(LineDef line, int firstElement)
        {
            owner = line;
            StartingElementNumber = firstElement;
        }

        private void ForEachNode(LineDef line, double rollingTotal, int firstNode, bool isStarting, Action<int, double> add)
        {
            MeshSpacer.MeshInfo info = MeshInfo;
            if (info == null)
                return;
            // After the first section, firstNode is the number of the section's second node.
            for (int i = isStarting ? 0 : 1; i < info.NumNodes; i++)
            {
                add(isStarting ? firstNode + i : firstNode + i - 1, rollingTotal + info.NodePositions[i]);
            }
        }

        /// <summary>Sections without length or elements cannot be meshed.</summary>
        public List<string> ReportProblems(LineDef line)
        {
            List<string> problems = new List<string>();
            if (Length <= 0 || ElementCount < 1)
                problems.Add(string.Format("{0}: section {1} from {2} has no length or no elements", line.LineName, CableDefinitionName, StartPosition));
            return problems;
        }

        #region LineSection
        public string GetProjectName() { return ProjectName; }
        public string GetSectionId() { return CableDefinitionName; }
        public double GetStart() { return StartPosition; }
        public double? GetEnd() { return EndPosition; }
        public IEnumerable<string> GetMaterialIds() { return SetNames; }
        public double? GetNominalDiameter() { return NominalDiameter; }
        public double? GetDensity() { return Density; }
        #endregion
    }
}
