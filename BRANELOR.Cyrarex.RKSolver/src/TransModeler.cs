using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;

using BRANELOR.Cyrarex.RKSolver;
using BRANELOR.Cyrarex.Util;
using Math = System.Math;
using Resources = BRANELOR.Cyrarex.RKSolver.Resources;

/// <summary>
/// A cable profile made up of several sections, each solved as a single cable.
/// </summary>
internal sealed class SegmentedCableProfile : CableProfile
{
    // Start and end points of the complete profile in the local cable plane.
    private Vector2d _startPosition;
    /// <summary>
    /// Local plane: x is the drop (negative downward) and y is the span. The start is at the
    /// origin.
    /// </summary>
    private Vector2d _endPosition;

    // The sections making up the cable, and the along-line positions of the mesh dividers.
    private List<CableSection> _meshpartsizes;
    /// <summary>
    /// Positions along the cable length, as searched by GetDividerObjectIndex and used by
    /// GetNodePosition.
    /// </summary>
    private List<double> _meshdividers;

    // The profiles defining each individual cable.
    // On static catenaries this profile has no seabed contact.
    private SingleCableProfile[] _completecableprofiles;

    // All nodal positions
    // On static catenaries for each cable, the 0th node is point A on the first cable,
    // and the Nth node is point B on the last cable.
    // On catenaries, the 0th node is the EP and the Nth node is the TD of that cable.
    private Vector2d[] _nodalPosition;
    
    public SegmentedCableProfile(Vector3d p1, Vector3d p2,
        List<CableSection> meshpartsizes,
        List<double> meshdividers,
        bool haveSeabed, double seabedSlope, double seabedDirection)
    {
        // The clone keeps later changes to the caller's p1 from moving this profile.
        _cableOrigin = (Vector3d) p1.Clone();
        // Points A and B will be the static catenary endpoints on the transformed XY-plane in metres.
        _meshpartsizes = meshpartsizes;
        _meshdividers = meshdividers;
        _haveSeabed = haveSeabed;
        _globalSeabedSlope = seabedSlope;
        _globalSeabedDirection = seabedDirection;


        // p1 and p2 lies on the same XY plane.
        _localStartHeight = p1.x;
        _localSlope = seabedSlope;

        // x is towards Towards the Drop Axis, y is along the Span Axis
        _totalSpan = Math.Abs(p1.SpanTo(p2));
        _totalDrop = p1.DropTo(p2);
        _totalLength = 0.0;
        foreach (CableSection s in _meshpartsizes)
        {
            _totalLength += s.GetLength();
        }

        // The angle describing how oblique this matrix compared to the XY-plane.
        Vector3d diff = p2 - p1;
        // The angle of the vertical plane that holds both ends. Position rotates local points
        // about X by this angle.
        _cablePlaneAngle = Math.Atan2(diff.z, diff.y);

        // If there is a seabed, recalculate the height/depth
        // so we get seabed-rotation independent variables for the cable:
        if (_haveSeabed)
        {
            //                    *
            //  BaseHeight.x    * |
            //  ~~~~~~~~~~~  *     |
            //             *       | _totalDrop + _globalSeabedDirection
            //          *          |
            //       *             |
            //  ----  ~~~~~~~~~~  *
            //                    |
            // Correct for the virtual line seabed into account:
            _localStartHeight = p1.x - SlopingSeabedHeightAt(p1, _globalSeabedSlope, _globalSeabedDirection);

            // Must be done before calculating local slope when we have a seabed.
            // Correct for the virtual line seabed effect:
            _localSlope = Math.Atan(Math.Tan(_globalSeabedSlope) * Math.Cos(_cablePlaneAngle - _globalSeabedDirection));
        }

        // points should be defined such that A < B always.
        _startPosition = new Vector2d(0.0, 0.0);
        // Example: a drop of 30 and a span of 100 put the end at (-30, 100).
        _endPosition = new Vector2d(-1.0 * _totalDrop, _totalSpan);

        // This means there is not enough cable to heave a catenary from start to end.
        if (_totalLength < p1.Distance(p2))
        {
            // The sections cannot reach from end to end even when straight, so nothing is solved
            // and the node arrays stay null.
            _problem = ProfileProblem.TooShort;
            return;
        }
        // Stays set if solving returns early; replaced with None only when the iteration finishes.
        _problem = ProfileProblem.SolutionFailed;

        SolveCableProfile();
    }

    /// <summary>
    /// Solves the cable profile. This is where all the 'work' is done to calculate the node profiles.
    /// 
    /// This consists of three steps (some recursive):
    ///  1) From a new position estimate, compute all upper and lower profiles
    ///  2) Find a new position estimate. This is not easy, so we use a coarse random walk
    ///  3) Validate that (1) was successful; if not, repeat step 1,
    ///  If '2' was never successful we abort.
    /// </summary>
    private void SolveCableProfile()
    {
        int numCables = _meshpartsizes.Count();
        // The nodes here are only the joints between sections. Three sections have two joints; the
        // two supports are not counted.
        int numNodes = numCables - 1;

        Vector2d[] bestPos = new Vector2d[numNodes];
        double totalMove = this._startPosition.Distance(this._endPosition);
        // Each move is 0.5% of the chord between the ends. Example: a chord of 200 gives steps of
        // 1.0.
        double stepSize = totalMove * 0.005;


        _nodalPosition = new Vector2d[numNodes];
        _completecableprofiles = new SingleCableProfile[numCables];

        double travel = 0.0;
        for (int cableIndex = 0; cableIndex < numNodes; cableIndex++)
        {
            travel += _meshpartsizes[cableIndex].GetLength();
            // Starting guess: each joint sits on the straight chord at the fraction of total
            // length used up. Example: sections of 40 and 60 put the joint 40% along the chord.
            _nodalPosition[cableIndex] = this._startPosition.PointTowards(
                this._endPosition, totalMove * (travel / this._totalLength));

        }
        for (int n = 0; n < numCables; n++)
        {
            // Every section must solve at the starting joint positions; the first failure becomes
            // the profile's problem.
            _completecableprofiles[n] = CreateSingleCable(n);
            if (_completecableprofiles[n].Problem != ProfileProblem.None)
            {
                _problem = _completecableprofiles[n].Problem;
                return;
            }
        }

        double bestResult = 0.0;

        // Random selection of [numNodes] cable modes in [numIter] iterations.
        System.Random rnd = new System.Random();
        int numIter = 250;
        for (int iter = 0; iter < numIter; ++iter)
        {
            double moveAmount = 0.0;
            // Keep track of which cables we have already moved this time.
            HashSet<int> movedNodes = new HashSet<int>();
            // This loop only ends once every index is drawn, so the set always ends up holding all
            // joints; joints are then visited in index order.
            while (movedNodes.Count < numNodes)
            {
                movedNodes.Add(rnd.Next(numNodes));
            }

            // For each profile, move the corresponding node horizontally away from horizontal profile value.
            // For each profile, move the corresponding node vertically away from vertical profile value.
            bool foundImprovement = false;
            for (int nodeIndex = 0; nodeIndex < numNodes; nodeIndex++)
            {
                int n = nodeIndex;

                // The node we will be moving is nodeIndex.
                Vector3d diffLeft = _completecableprofiles[n].EndTensionVector();
                Vector3d diffRight = _completecableprofiles[n + 1].StartTensionVector();

                Vector3d netVector = diffLeft + diffRight;
                // The joint moves one fixed step along the net force of its two neighbouring
                // sections, not by a distance scaled to the force.
                Vector3d netVectorUnit = netVector.UnitVector() * stepSize;

                // No need to do this if we are in fact balanced meaning the length doesn't need to
                // change...
                if (netVector.Magnitude() < 0.01)
                {
                    // A net force magnitude under 0.01 counts as balanced.
                    continue;
                }

                _nodalPosition[nodeIndex].x += netVectorUnit.x;
                _nodalPosition[nodeIndex].y += netVectorUnit.y;

                SingleCableProfile a = CreateSingleCable(nodeIndex);
                SingleCableProfile b = CreateSingleCable(nodeIndex + 1);
                // A move that makes either neighbour unsolvable is undone, so the stored joints
                // always give solvable sections.
                if (a.Problem != ProfileProblem.None || b.Problem != ProfileProblem.None)
                {
                    _nodalPosition[nodeIndex].x -= netVectorUnit.x;
                    _nodalPosition[nodeIndex].y -= netVectorUnit.y;
                } 
                else
                {
                    // Both the left and the right section are stored, so every stored section
                    // matches the current joint positions.
                    _completecableprofiles[nodeIndex] = a;
                    _completecableprofiles[nodeIndex + 1] = b;
                    foundImprovement = true;
                }
                // Summed even for moves that were undone; this total is the score compared across
                // iterations.
                moveAmount += netVector.Magnitude();
            }

            // If we didn't manage to improve, we're done:
            if (!foundImprovement) { break; }

            if (iter == 0 || moveAmount < bestResult)
            {
                // This is the best result so far, so save it for next iteration:
                bestResult = moveAmount;
                for (int i = 0; i < numNodes; ++i)
                {
                    bestPos[i] = _nodalPosition[i];
                }
            }
        }

        _problem = ProfileProblem.None;
    }

    /// <summary>
    /// Create the individual cable profile for cable id.
    /// Cable ids go from 0 (start of array) to numCables-1, and hence nodes are indexed from
    /// 0 to numNodes. Cable i begins at node i and ends at node i+1 except node 0 and node
    /// numNodes, which are the end points.
    /// </summary>
    /// <param name="id">Cable id to create.</param>
    /// <returns>The cable profile.</returns>
    private SingleCableProfile CreateSingleCable(int id)
    {
        // Node index i (0-based) in _nodalPosition is the end of section i and the start of
        // section i + 1.
        int numCables = this._meshpartsizes.Count();
        int numNodes = numCables - 1;
        int lastCable = numCables - 1;

        // One section runs directly between the two supports, with no joints.
        if (numCables == 1)
        {
            // Special case. The single cable is between the two supports.
            return new SingleCableProfile(
                (Vector3d)_startPosition, (Vector3d)_endPosition,
                _meshpartsizes[0].GetWeight(),
                _meshpartsizes[0].GetLength(), _haveSeabed, _localSlope, 0.0, _localStartHeight);
        }
        else if (id == 0)
        {
            // Start cable:
            return new SingleCableProfile(
                (Vector3d)_startPosition, (Vector3d)_nodalPosition[0],
                _meshpartsizes[0].GetWeight(),
                _meshpartsizes[0].GetLength(), _haveSeabed, _localSlope, 0.0, _localStartHeight);
        }
        else if (id == lastCable)
        {
            // End cable:
            return new SingleCableProfile(
                (Vector3d)_nodalPosition[numNodes - 1], (Vector3d)_endPosition,
                _meshpartsizes[lastCable].GetWeight(),
                _meshpartsizes[lastCable].GetLength(), _haveSeabed, _localSlope, 0.0, _localStartHeight);
        }
        else
        {
            // Middle segments:
            return new SingleCableProfile(
                 (Vector3d)_nodalPosition[id - 1], (Vector3d)_nodalPosition[id],
                _meshpartsizes[id].GetWeight(),
                _meshpartsizes[id].GetLength(), _haveSeabed, _localSlope, 0.0, _localStartHeight);
        }
    }
    #region Properties from CableProfile type
    public override int NumCables { get
    {
        // Counts curves, not sections: a section solved as a double catenary counts as 2.
        if (_completecableprofiles == null) { return 0; }
        int count = 0;
        foreach (SingleCableProfile cable in _completecableprofiles)
        {
            count += cable != null ? cable.NumCables : 0;
        }
        return count;
    }}
    #endregion

    #region Additional Public Methods

    /// <summary>
    /// Gets a read-only list of the sections used to create this profile.
    /// </summary>
    public ReadOnlyCollection<CableSection> GetSections()
    {
        return new ReadOnlyCollection<CableSection>(_meshpartsizes);
    }
    #endregion

    #region Methods from CableProfile type
    public override Vector3d Position(double localPosition)
    {
        Vector3d p = (Vector3d)LocalPosition(localPosition);
        p = AxisSystem.Global.RotateX(p, Vector3d.Origin, _cablePlaneAngle);
        p += this._cableOrigin;
        return p;
    }
    protected override Vector2d LocalPosition(double localPosition)
    {
        // Local cable profile is done in the YZ plane at x = 0
        // (the _cableOrigin object has the translation to global space).
        Vector2d result = this._startPosition;

        // The ends are matched with a tolerance so that rounding at 0 or the total length still
        // returns the exact end points.
        if (DoubleComparer.AlmostEquals(localPosition, 0.0))
        {
            result = this._startPosition;
        }
        else if (DoubleComparer.AlmostEquals(localPosition, _totalLength))
        {
            result = this._endPosition;
        }
        else
        {
            double sum = 0.0;
            foreach(SingleCableProfile p in _completecableprofiles)
            {
                // Walks the sections and adds up their lengths until the one holding the position
                // is found. A position past the total length falls through to the start point.
                if (localPosition < (sum +p.Length))
                {
                    Vector3d v = p.Position(localPosition - sum);
                    result = new Vector2d(v.x, v.y);
                    break;
                }
                sum = sum + p.Length;
            }
        }
        return result;
    }
    #endregion


    #region Additional Methods
    /// <summary>
    /// Enumerates all node start/end ids for all profiles.
    /// 
    /// The first value returned for the Nth node-pair is always = N.
    /// For a single catenary, the next value returned will be (N+number of element-1),
    /// for a double catenary the node number at the transition profile will be returned.
    /// </summary>
    /// <param name="offset">If nonzero, increment all node (pair) numbers (after the first
    /// one, as explained above) by this amount.</param>
    /// <returns>A list of (start,end) node pairs that defines the elements for the complete
    /// cable profile (all cables involved).</returns>
    public List<Tuple<int, int>> GetNodePairs(int offset)
    {
        List<Tuple<int, int>> list = new List<Tuple<int, int>>();
        int node = offset;
        double dist = 0;
        int last = this._completecableprofiles.Count();
        for (int i = 0; i < last; ++i)
        {
            // Element counts accumulate, so each section's first node is the previous section's
            // last node.
            int next = node + this._meshpartsizes[i].GetElementCount();

            // Next, split in case of single- or double catenary:
            if (_completecableprofiles[i] != null && _completecableprofiles[i].NumCables == 2)
            {
                double midpoint = _completecableprofiles[i].DoubleCurveMidPointDistance;
                // The split between the two curves of a double catenary becomes the divider
                // nearest to the curve midpoint. The midpoint is made global by adding the length
                // of earlier sections.
                int elementId = GetDividerObjectIndex(midpoint + dist) + offset;
                list.Add(new Tuple<int, int>(node, elementId));
                list.Add(new Tuple<int, int>(elementId, next));
            }
            else
            {
                list.Add(new Tuple<int, int>(node, next));
            }

            node = next;
            dist += _meshpartsizes[i].GetLength();
        }
        return list;
    }

    /// <summary>
    /// Finds the (first) bounding divider that the specified position lies within.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private int GetDividerObjectIndex(double position)
    {
        int last = _meshdividers.Count;
        if (position < 0) { return 0; }
        // Positions below zero give 0 and positions past the last divider give the last index.
        if (position > _meshdividers[last - 1]) { return last - 1; }
        // Ties go to the lower index. Example: dividers 0, 10, 20 and position 4 give 0, while 6
        // gives 1.
        for (int i = 0; i < last - 1; i++)
        {
            if (DoubleComparer.AlmostEquals(_meshdividers[i], position))
            { return i; }
            if (DoubleComparer.AlmostEquals(_meshdividers[i + 1], position))
            { return i + 1; }
            if (_meshdividers[i] < position && _meshdividers[i + 1] > position)
            {
                double dist = position - _meshdividers[i];
                if (_meshdividers[i + 1] - position < dist)
                {
                    return i + 1;
                }
                else
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Will cause all positions to be internally caluclated, but no results produced.
    /// </summary>
    public void PrecomputePositions()
    {
        int cables = _completecableprofiles.Count();
        // Samples 50 points per section, including both ends. Only the evaluation side effects
        // matter; the results are thrown away.
        int numstep = 50 * cables;
        double step = this._totalLength / (numstep - 1);

        for (int i = 0; i < numstep; i++)
        {
            Vector3d p = (Vector3d)this.LocalPosition(step * i);
        }
    }


    internal double GetCableLength(int id)
    {
        int pos = -1;
        for (int i = 0; i < _completecableprofiles.Count(); i++)
        {
            // Numbering runs over curves: a double catenary takes two consecutive ids, first the
            // part up to the midpoint and then the rest. An unknown id gives 0.
            if (_completecableprofiles[i].NumCables == 1)
            {
                pos++;
                if (id == pos)
                { return _completecableprofiles[i].Length; }
            }
            else if (_completecableprofiles[i].NumCables == 2)
            {
                pos++;
                if (id == pos)
                { return _completecableprofiles[i].DoubleCurveMidPointDistance; }
                pos++;
                if (id == pos)
                { return _completecableprofiles[i].Length - _completecableprofiles[i].DoubleCurveMidPointDistance; }
            }
        }
        return 0.0;
    }

    internal double GetCableWeight(int id)
    {
        int pos = -1;
        for (int i = 0; i < _completecableprofiles.Count(); i++)
        {
            if (_completecableprofiles[i].NumCables == 1)
            {
                pos++;
                if (id == pos)
                { return _completecableprofiles[i].Weight; }
            }
            else if (_completecableprofiles[i].NumCables == 2)
            {
                pos++;
                if (id == pos)
                {
                    // A double catenary's weight is split by length share. Example: weight 500,
                    // length 100 and midpoint 40 give 200 and 300.
                    double scale = _completecableprofiles[i].DoubleCurveMidPointDistance / _completecableprofiles[i].Length;
                    return _completecableprofiles[i].Weight * scale;
                }
                pos++;
                if (id == pos)
                {
                    double scale = (_completecableprofiles[i].Length - _completecableprofiles[i].DoubleCurveMidPointDistance) / _completecableprofiles[i].Length;
                    return _completecableprofiles[i].Weight * scale;
                }
            }
        }
        return 0.0;
    }

    /// <summary>
    /// Gets the global position of the mesh divider with the given index.
    /// </summary>
    /// <param name="index">Index of the divider.</param>
    /// <returns>The position, or a default vector if the index is out of range.</returns>
    internal Vector3d GetNodePosition(int index)
    {
        // Out-of-range indices return the default vector and do not throw.
        if (_meshdividers == null || index < 0 || index >= _meshdividers.Count())
        {
            return new Vector3d();
        }
        double position = _meshdividers[index];
        return Position(position);
    }
    #endregion

    /// <summary>
    /// Describes one section of a segmented cable: its weight, length and number of elements.
    /// </summary>
    public sealed class CableSection
    {
        private double _weight;
        private double _length;
        private int _elementCount;

        public CableSection(double weight, double length, int elementCount)
        {
            SetWeight(weight);
            SetLength(length);
            SetElementCount(elementCount);
        }

        public CableSection(CableSection other)
        {
            SetWeight(other.GetWeight());
            SetLength(other.GetLength());
            SetElementCount(other.GetElementCount());
        }

        public double GetWeight()
        {
            return _weight;
        }

        public void SetWeight(double value)
        {
            _weight = value;
        }

        public double GetLength()
        {
            return _length;
        }

        public void SetLength(double value)
        {
            _length = value;
        }

        public int GetElementCount()
        {
            return _elementCount;
        }

        public void SetElementCount(int value)
        {
            _elementCount = value;
        }

        /// <summary>
        /// Adds the weight, length and element count of another section to this one.
        /// </summary>
        public void Add(CableSection other)
        {
            // Merges two sections into one by summing; the result's weight is the plain sum of the
            // two weights.
            SetWeight(GetWeight() + other.GetWeight());
            SetLength(GetLength() + other.GetLength());
            SetElementCount(GetElementCount() + other.GetElementCount());
        }
    }
}

/// <summary>
/// This class describes a single profile (standard or user-defined) attached to a vessel or body.
/// </summary>
internal sealed class ProfileEntry
{
    #region Types
    private enum ProfileType
    {
        USER,
        DRILLSHIP,
        SEMISUB,
        FPSO,
        SPAR,
        TLP,
        INSTALLATION,
        TANKER,
        CALMBUOY,
        BOP,
        PLET,
        ROV,
        WELLHEAD,
        LMRP
    };
    #endregion

    #region Private Fields
    private ProfileType _profileType;
    private string _profileName;
    private ProfileOwnerKind _objectType;
    private int _objectId;
    private string _comment;

    private Nullable<Vector3D> _headingVector;
    private Vector3D _lineDirectionVector;
    private double _rotationAboutLineDir;
    private Nullable<Vector3D> _lowestPoint;

    private bool _valid;
    #endregion

    #region Public Constructor
    public ProfileEntry(string inProfileType, string inProfileFile,
                    ProfileOwnerKind inObjectType, int inObjectId,
                    string inComment,
                    Nullable<Vector3D> inHeadingVec, Vector3D inLineDir,
                    double inLineDirRotation, Nullable<Vector3D> inLowestPoint)
    {
        _valid = false;

        // The type must match an enum member name exactly. Otherwise the entry stays invalid and
        // AddToModel writes nothing.
        if (!Enum.TryParse(inProfileType, out _profileType))
        { return; }
        // A user profile needs a file name; standard types are looked up by their enum name
        // instead.
        if (_profileType == ProfileType.USER)
        {
            if (!String.IsNullOrWhiteSpace(inProfileFile))
            { _profileName = inProfileFile; }
            else
            { return; }
        }

        _objectType = inObjectType;
        _objectId = inObjectId;

        if (String.IsNullOrWhiteSpace(inComment))
        {
            // A blank comment is replaced with the default untitled text.
            _comment = Resources.Strings.UntitledComment;
        }
        else
        {
            _comment = inComment;
        }

        _headingVector = inHeadingVec;
        _lineDirectionVector = inLineDir;
        _rotationAboutLineDir = inLineDirRotation;
        _lowestPoint = inLowestPoint;
        _valid = true;
    }
    #endregion

    #region Public Methods
    internal void AddToModel(IModelDescription model,
        ModelCountTracker countTracker,
        ProfileGenOption profileopt)
    {
        if (!_valid) { return; } // Malformed spec, or not filled out...

        // Read the profile file:
        BRANELOR.Cyrarex.ProfileFile.ProfileFile pfl = null;
        if (_profileType != ProfileType.USER)
        {
            // The standard profile is looked up by the enum member name, so renaming a member
            // changes which file is loaded.
            pfl = BRANELOR.Cyrarex.ProfileFile.ProfileFileManager.GetStandardProfileFile(_profileType.ToString());
        }
        else
        {
            pfl = BRANELOR.Cyrarex.ProfileFile.ProfileFileManager.GetProfileFile(_profileName);
        }
        // An unreadable file or one without auxiliary info adds nothing to the model.
        if (pfl == null || pfl.AuxiliaryInfo == null) { return; }

        if (profileopt == ProfileGenOption.PASS_INTERNAL_PROFILE)
        {
            int profid = 0;
            // Vessel and body profiles take ids from separate counters; any other owner kind uses
            // id 0.
            if (_objectType == ProfileOwnerKind.VESSEL)
            { profid = countTracker.GetNextProfileVesselId(); }
            else if (_objectType == ProfileOwnerKind.BODY)
            { profid = countTracker.GetNextProfileBodyId(); }

            // Generate data in the given internal format:
            ProfileFileExtender.Generate(
                pfl, (int)_objectType, profid, model,
                _headingVector,
                _lowestPoint,
                _lineDirectionVector, _rotationAboutLineDir);
            return;
        }

        // Write the profile as an external file, please:
        model.AddBinaryData((int)_objectType, _objectId, pfl.Compile());
    }

    #endregion
}

/// <summary>
/// This class collects the connections between a pipe line and the line it lies within.
/// </summary>
internal sealed partial class PipSectionBuilder
{
    #region Private Fields
    private List<PipConnection> _connections;
    private LineDef _line;
    private PipSectionKind _kind;
    private bool _useNodeEquivalents;
    private double _offset;
    #endregion

    #region Public Constructor
    public PipSectionBuilder(LineDef inLine, PipSectionKind inKind, bool inUseNodeEquivalents, string inOffset)
    {
        SetLine(inLine);
        SetSectionKind(inKind);
        SetUseNodeEquivalents(inUseNodeEquivalents);
        // A missing or unparsable offset leaves 0.
        SetOffset(0.0);
        double offset;
        if (inOffset != null && BRANELORDoubleParser.TryParse(inOffset, out offset))
        {
            SetOffset(offset);
        }
        _connections = new List<PipConnection>();
    }
    #endregion

    #region Public Methods
    public LineDef GetLine()
    {
        return _line;
    }

    private void SetLine(LineDef value)
    {
        _line = value;
    }

    public PipSectionKind GetSectionKind()
    {
        return _kind;
    }

    private void SetSectionKind(PipSectionKind value)
    {
        _kind = value;
    }

    public bool GetUseNodeEquivalents()
    {
        return _useNodeEquivalents;
    }

    private void SetUseNodeEquivalents(bool value)
    {
        _useNodeEquivalents = value;
    }

    public double GetOffset()
    {
        return _offset;
    }

    private void SetOffset(double value)
    {
        _offset = value;
    }

    public ReadOnlyCollection<PipConnection> GetConnections()
    {
        return new ReadOnlyCollection<PipConnection>(_connections);
    }

    public PipConnection AddConnection(PipConnection.ConnectionType inType, string inRefName,
        string inSpacing, string inStart, string inEnd)
    {
        PipConnection connection = new PipConnection(inType, inRefName, inSpacing, inStart, inEnd);
        _connections.Add(connection);
        return connection;
    }

    internal void WriteToModel(IModelDescription model, ModelCountTracker countTracker, LineDef line)
    {
        if (GetSectionKind() == PipSectionKind.PIP)
        {
            model.AddPIPSection(line.GetName(), GetLine().GetName());
        }

        // Merges are written first, then linear connections, then the rest.
        List<PipConnection> connections = new List<PipConnection>(GetConnections());
        // Order matters: merge points claim nodes first, and later connections on the same
        // reference node are skipped through the shared connected list. Sorting with List.Sort is
        // not stable, so entries of the same type may change order.
        connections.Sort(CompareConnections);
        // Shared across all connections of this builder, so each node of the outer line is
        // connected only once.
        List<int> connected = new List<int>();
        foreach (PipConnection connection in connections)
        {
            connection.AddToModel(model, countTracker, line, GetLine(), GetOffset(), GetUseNodeEquivalents(), connected);
        }
    }
    #endregion

    #region Private Methods
    private static int CompareConnections(PipConnection a, PipConnection b)
    {
        if (a.GetConnectionType() == b.GetConnectionType())
        { return 0; }
        if (a.GetConnectionType() == PipConnection.ConnectionType.MERGE)
        { return -1; }
        if (b.GetConnectionType() == PipConnection.ConnectionType.MERGE)
        { return 1; }
        if (a.GetConnectionType() == PipConnection.ConnectionType.LINEAR)
        { return -1; }
        if (b.GetConnectionType() == PipConnection.ConnectionType.LINEAR)
        { return 1; }
        return 0;
    }
    #endregion
}

/// <summary>
/// This class describes a single connection spec.
/// </summary>
internal sealed partial class PipConnection
{
    #region Private Fields
    private ConnectionType _type;
    private double _spacing;
    private double? _start;
    private double? _end;
    private string _outerpipename;
    #endregion

    #region Public Constructor
    public PipConnection(ConnectionType inType, string inRefName, string inSpacing,
        string inStart, string inEnd)
    {
        SetConnectionType(inType);
        if (inSpacing == null)
        { throw new System.ArgumentNullException(); }

        double diameter;
        // Spacing that is missing, unparsable or not above 0 falls back to a step of 10. The step
        // must be positive, or the loop in AddToModel would never end.
        if (BRANELORDoubleParser.TryParse(inSpacing, out diameter) && diameter > 0.0)
        {
            SetStep(diameter);
        }
        else
        {
            SetStep(10.0);
        }

        SetStartDistance(null);
        // A start of 0 is accepted, but the end must be above 0; otherwise each stays null.
        if (BRANELORDoubleParser.TryParse(inStart, out diameter) && diameter >= 0.0)
        {
            SetStartDistance(diameter);
        }
        SetEndDistance(null);
        if (BRANELORDoubleParser.TryParse(inEnd, out diameter) && diameter > 0.0)
        {
            SetEndDistance(diameter);
        }

        SetConnectionName(inRefName);
    }
    #endregion

    #region Public Methods
    public ConnectionType GetConnectionType()
    {
        return _type;
    }

    private void SetConnectionType(ConnectionType value)
    {
        _type = value;
    }

    public double GetStep()
    {
        return _spacing;
    }

    private void SetStep(double value)
    {
        _spacing = value;
    }

    public double? GetStartDistance()
    {
        return _start;
    }

    private void SetStartDistance(double? value)
    {
        _start = value;
    }

    public double? GetEndDistance()
    {
        return _end;
    }

    private void SetEndDistance(double? value)
    {
        _end = value;
    }

    public string GetConnectionName()
    {
        return _outerpipename;
    }

    private void SetConnectionName(string value)
    {
        _outerpipename = value;
    }

    internal void AddToModel(IModelDescription model,
        ModelCountTracker countTracker, LineDef line, LineDef lineref,
        double distOffset, bool includeendnodes, List<int> connected)
    {
        bool geoset = false;
        // Positions are on the outer line. The inner line is shifted by distOffset, so position p
        // matches inner-line position p - distOffset.
        double pos = GetStartDistance() ?? 0.0;
        double startpos = Math.Max(0, distOffset);
        // The connection range ends where either line ends. Example: an outer line of 100, an
        // inner line of 80 and an offset of 10 end at 90.
        double line2end = Math.Min(line.GetLineDistance(), lineref.GetLineDistance() + distOffset);
        double endpos = GetEndDistance().HasValue ? Math.Min(GetEndDistance().Value, line2end) : line2end;

        while (pos <= endpos)
        {
            // Positions before the inner line begins are stepped past without connecting.
            if (pos < startpos) {  pos += GetStep();  continue; }

            int nodeRefLine = line.FindNode(pos);
            int nodePipeLine = lineref.FindNode(pos - distOffset);

            // Connects only when both lines have a node at the position and the outer node is not
            // already connected.
            if (nodeRefLine != -1 && nodePipeLine != -1 && !connected.Contains(nodeRefLine))
            {
                switch (GetConnectionType())
                {
                    case ConnectionType.LINEAR:
                        model.AddPIPConnectionLinear(nodeRefLine, nodePipeLine, GetConnectionName());
                        break;
                    case ConnectionType.NONLINEAR:
                        model.AddPIPConnectionNonLinear(nodeRefLine, nodePipeLine, GetConnectionName());
                        break;
                    case ConnectionType.MERGE:
                        if (includeendnodes)
                        {
                            // With node equivalents the two nodes are tied directly; otherwise a
                            // short element joins them and is marked through the merge set.
                            model.AddNodeEquivalent(nodeRefLine, nodePipeLine);
                        }
                        else
                        {
                            int eid = countTracker.GetNextElementNumber();
                            model.AddElementDirect(eid, nodeRefLine, nodePipeLine);
                            model.AddOrUpdateSetDefinition(Resources.Strings.RefineMergeMarkSet, eid);
                            geoset = true;
                        }
                        break;
                }
                connected.Add(nodeRefLine);
            }
            pos += GetStep();
        }

        // The geometric set is created only once, and only if a merge element was written.
        if (geoset && !model.GeomSetExists(Resources.Strings.RefineMergeMarkSet))
        {
            // Only create geometric set if we need to (i.e. if we actually merged rather than
            // created PIP connections).
            FlexibleGeometricInfo geoinfo = new FlexibleGeometricInfo(
                1e10f, null, 1e10f, null, 1e10f, null, 1e10f, null,
                null, null, null, null,
                null, null, null, null, null);
            model.AddGeometricSet(Resources.Strings.RefineMergeMarkSet, geoinfo);
        }
    }
    #endregion
}
