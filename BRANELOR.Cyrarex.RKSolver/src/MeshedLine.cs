using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRANELOR.Cyrarex.RKSolver;
using BRANELOR.Cyrarex.Util.IO;

using Math = System.Math;
using Resources = BRANELOR.Cyrarex.RKSolver.Resources;

/// <summary>
/// This represents a part in the mesh description (not to be confused with
/// MeshSpacer.MeshPartSizes which is a different class).
/// </summary>
internal sealed class MeshedLine
{
    #region Private Fields
    /// <summary>
    /// While set, Update returns at once, so the constructors can call every setter without
    /// computing an estimate from half-set fields; one Update runs at the end.
    /// </summary>
    private bool _updating;
    private MeshSpacer.MeshRatio _ratio;
    private List<string> _info;
    private readonly string _name;
    private double _start;
    private double? _end;
    private double _minsize;
    private double _maxsize;
    private double? _desiredsize;
    private MeshSpacer.MeshInfo _estimate;
    private int? _nodepreceding;
    private int? _nodefollowing;
    private string _setname;
    #endregion

    #region Constructors
    public MeshedLine(
        string inName, double inStart, double? inEnd,
        double inMinSize, double? inMaxSize, double? inDesiredSize,
        MeshSpacer.MeshRatio inRatio, string inDescription)
    {
        _updating = true;
        _ratio = inRatio;
        _name = inName;
        SetStartPosition(inStart);
        SetEndPosition(inEnd);
        SetStartSpacing(inMinSize);
        // With no end spacing given, the start spacing is used, so the part has a constant spacing
        // until a middle spacing says otherwise.
        SetEndSpacing(inMaxSize ?? GetStartSpacing());
        SetMiddleSpacing(inDesiredSize);
        SetFirstNodeNumber(null);
        SetLastNodeNumber(null);
        SetDescription(inDescription);

        // _info must exist before _updating is cleared, because AddExtraLines and GetExtraLines
        // expect a list.
        _info = new List<string>();
        _updating = false;

        // Computes the estimate once, after every field is set; it stays null if the end or the
        // middle spacing is null.
        Update();
    }
    /// <summary>
    /// Constructor for an 'untouched' "Whole Line" entry.
    /// </summary>
    internal MeshedLine(
        string inName, double inStart, double inEnd,
        double inMinSize, double inMaxSize, double inDesiredSize,
        MeshSpacer.MeshRatio inRatio)
    {
        // This constructor sets no node numbers or description, so those keep their defaults
        // (null) until AddNodes or the setters assign them.
        _updating = true;
        _ratio = inRatio;
        _name = inName;
        SetStartPosition(inStart);
        SetEndPosition(inEnd);
        SetStartSpacing(inMinSize);
        SetEndSpacing(inMaxSize);
        SetMiddleSpacing(inDesiredSize);
        _info = new List<string>();
        _updating = false;

        Update();
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the user-assigned name for this part.
    /// </summary>
    /// <returns>The name of the part.</returns>
    public string GetName()
    {
        return _name;
    }

    /// <summary>
    /// Gets the length of this part in global space.
    /// </summary>
    /// <returns>The length of this part.</returns>
    public double GetLength()
    {
        double? end = GetEndPosition();
        // With no end, the length is 0, which GetValidationErrors reports as an incorrect length.
        // Example: start 12, end 4 gives 8, because the absolute value is taken.
        return Math.Abs((end ?? GetStartPosition()) - GetStartPosition());
    }

    /// <summary>
    /// Gets the start of this part in global space.
    /// </summary>
    /// <returns>The start of the part.</returns>
    public double GetStartPosition()
    {
        return _start;
    }

    /// <summary>
    /// Sets the start of this part in global space.
    /// </summary>
    public void SetStartPosition(double value)
    {
        _start = value;
        Update();
    }

    /// <summary>
    /// Gets the end of this part in global space; or null if not specified.
    /// </summary>
    /// <returns>The end of the part or null.</returns>
    public double? GetEndPosition()
    {
        return _end;
    }

    /// <summary>
    /// Sets the end of this part in global space; or null if not specified.
    /// </summary>
    public void SetEndPosition(double? value)
    {
        _end = value;
        Update();
    }

    /// <summary>
    /// Gets the element spacing at the start of this part.
    /// </summary>
    /// <returns>The start element spacing.</returns>
    public double GetStartSpacing()
    {
        return _minsize;
    }

    /// <summary>
    /// Sets the element spacing at the start of this part.
    /// </summary>
    public void SetStartSpacing(double value)
    {
        _minsize = value;
        Update();
    }

    /// <summary>
    /// Gets the element spacing at the end of this part.
    /// </summary>
    /// <returns>The end element spacing.</returns>
    public double GetEndSpacing()
    {
        return _maxsize;
    }

    /// <summary>
    /// Sets the element spacing at the end of this part.
    /// </summary>
    public void SetEndSpacing(double value)
    {
        _maxsize = value;
        Update();
    }

    /// <summary>
    /// Gets the desired (target) spacing for elements in the middle of this part.
    /// </summary>
    /// <returns>The desired element spacing, or null if not specified.</returns>
    public double? GetMiddleSpacing()
    {
        return _desiredsize;
    }

    /// <summary>
    /// Sets the desired (target) spacing for elements in the middle of this part.
    /// </summary>
    public void SetMiddleSpacing(double? value)
    {
        _desiredsize = value;
        Update();
    }

    /// <summary>
    /// Gets the calculated mesh information based on the input in this part.
    /// </summary>
    /// <returns>The calculated mesh information, or null if information is still missing.</returns>
    public MeshSpacer.MeshInfo GetMeshInfo()
    {
        return _estimate;
    }

    /// <summary>
    /// Gets the number of nodes (after merging) that this part will create.
    /// </summary>
    /// <returns></returns>
    public int GetNumNodes()
    {
        // Throws when the estimate is null, which happens while the end or the middle spacing is
        // missing.
        return _estimate.NumNodes;
    }
    /// <summary>
    /// Gets the number of elements (after merging) that this part will create.
    /// </summary>
    /// <returns></returns>
    public int GetNumElements()
    {
        return _estimate.NumElements;
    }

    /// <summary>
    /// Gets the node number that should be created preceding any nodes on this line.
    /// </summary>
    /// <returns>The node number, or null if unspecified.</returns>
    public int? GetFirstNodeNumber()
    {
        return _nodepreceding;
    }

    /// <summary>
    /// Sets the node number that should be created preceding any nodes on this line.
    /// </summary>
    public void SetFirstNodeNumber(int? value)
    {
        _nodepreceding = value;
    }

    /// <summary>
    /// Gets the node number that should be created following any nodes on this line.
    /// </summary>
    /// <returns>The node number, or null if unspecified.</returns>
    public int? GetLastNodeNumber()
    {
        return _nodefollowing;
    }

    /// <summary>
    /// Sets the node number that should be created following any nodes on this line.
    /// </summary>
    public void SetLastNodeNumber(int? value)
    {
        _nodefollowing = value;
    }

    /// <summary>
    /// Gets a read-only list of the extra lines (messages) merged into this part.
    /// </summary>
    public ReadOnlyCollection<string> GetExtraLines()
    {
        // The wrapper shares _info, so lines added later through AddExtraLines also show in a
        // collection returned earlier.
        return new ReadOnlyCollection<string>(_info);
    }

    /// <summary>
    /// Gets the description of this part.
    /// </summary>
    /// <returns></returns>
    public string GetDescription()
    {
        return _setname;
    }

    /// <summary>
    /// Sets the description of this part.
    /// </summary>
    public void SetDescription(string value)
    {
        _setname = value;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Private helper method o update the estimated mesh information if we can.
    /// </summary>
    private void Update()
    {
        if (_updating) { return; }

        // An estimate needs both a known end and a target middle spacing; without them the part
        // reports no mesh information.
        if (GetEndPosition() == null || GetMiddleSpacing() == null)
        {
            _estimate = null;
        }
        else
        {
            // The length is passed signed (end minus start), unlike GetLength, which takes the
            // absolute value.
            _estimate = MeshSpacer.Estimate(
                GetEndPosition().Value - GetStartPosition(), GetStartSpacing(), GetEndSpacing(), GetMiddleSpacing().Value, _ratio);
        }
    }
    #endregion

    #region Private Helper Methods
    /// <summary>
    /// Returns -1 until AddNodes has assigned node numbers. lpos is a global position along the
    /// line and is shifted to the part's local frame first.
    /// </summary>
    internal int FindNodeNumber(double lpos)
    {
        if (GetFirstNodeNumber() == null)
        { return -1; }

        // First, find nearest node to local coordinate:
        double position = lpos - GetStartPosition();
        double nearest = 0;
        int nearestindex = -1;
        // Node positions are taken to rise monotonically, so the distance to lpos falls and then
        // rises; the loop stops at the first rise. Example: positions 0, 2, 4, 6 and local 3.1
        // give distances 3.1, 1.1, 0.9, 2.9, so index 2 is chosen and the search stops at 6.
        for (int index = 0; index < _estimate.NodePositions.Count; index++)
        {
            double posindex = Math.Abs(_estimate.NodePositions[index] - position);
            if (nearestindex == -1 || posindex < nearest)
            {
                // This node may be closer:
                nearest = posindex; nearestindex = index;
            }
            else if (posindex > nearest)
            {
                // As soon as we have found a node closest to the position, any node further away
                // on that side can be discarded, so we are done now:
                break;
            }
        }
        
        // Found the node. Add to start of chain
        return GetFirstNodeNumber().Value + nearestindex;
    }
    
    /// <summary>
    /// Writes the nodes and elements that belong to this part.
    /// </summary>
    /// <param name="model">The model to write the model to.</param>
    /// <param name="line">The line to write the model for.</param>
    /// <param name="dist">The (global) position along the line where this part starts.</param>
    /// <param name="firstnode">The node number for the first node to write.</param>
    /// <param name="lastnode">The node number that follows the nodes of this part.</param>
    /// <param name="includelinestart">Whether to write the start point of the line.</param>
    /// <param name="includelineend">Whether to write the end point of the line.</param>
    public void AddNodes(IModelDescription model, LineDef line, double dist,
                            int firstnode, int lastnode,
                            bool includelinestart, bool includelineend)
    {
        // Without the line start, the first node of this part is the last node of the part before
        // it, so numbering is counted from firstnode - 1.
        SetFirstNodeNumber(includelinestart ? firstnode : (firstnode - 1));
        SetLastNodeNumber(lastnode);
        int position = 0;
        int currentnode = firstnode;
        // N1 is the node count of the middle (curved) area. At 2 or fewer it has no interior nodes
        // to skip, so the part is written as straight nodes only.
        bool hasmiddle = _estimate.N1 > 2;
        int start = -1;
        int end = -1;

        // For closed lines, include the start-point.
        if (includelinestart)
        {
            model.AddNodeDirect(
                currentnode, line.GetFromPoint().x, line.GetFromPoint().y, line.GetFromPoint().z, 0);
            ++currentnode;
        }
        // If the area is meshed to curved elements, this node is the start of the
        // middle (curved) area and should be duplicated later.
        if (hasmiddle && _estimate.N0 == 0)
        { start = currentnode; }

        // Include all nodes in this part, except the first (unless includelinestart).
        for (position = 1; position < _estimate.NumNodes; ++position)
        {
            // The last node is written from the exact line end point rather than from the computed
            // position, so the line end is hit without rounding drift.
            bool isendnode = position == _estimate.NumNodes - 1;

            if (isendnode && includelineend)
            {
                model.AddNodeDirect(
                    currentnode, line.GetToPoint().x, line.GetToPoint().y, line.GetToPoint().z, 0);
                // Note that this triggers the loop to finish, not to skip nodes at place.
            }
            else if (hasmiddle && position > _estimate.N0 && position < _estimate.N0 + _estimate.N1)
            {
                // This node lays in the middle (curved) area and is always skipped; hence no further
                // work is needed. (Curved middle area may be skipped if _estimate.N1 == 2).
            }
            else
            {
                // The nodes at N0 and N0 + N1 bound the middle area. Their numbers are recorded so
                // the skipped nodes in between can be generated.
                if (position == _estimate.N0)
                { start = currentnode; }
                else if (position == _estimate.N0 + _estimate.N1)
                { end = currentnode; }

                Vector3d point = line.GetFromPoint().PointTowards(
                    line.GetToPoint(), dist + _estimate.NodePositions[position]);
                model.AddNodeDirect(
                    currentnode, point.x, point.y, point.z, 0);
            }

            // The node number also moves on for skipped middle nodes, which keeps their numbers
            // reserved for AddNodesGenerate.
            ++currentnode;
        }

        // If there is a middle segment and we found the start and end, insert the elements
        // as quadratic:
        if (hasmiddle && start != -1 && end != -1) 
        {
            // Fills the reserved numbers between start and end in steps of 1.
            model.AddNodesGenerate(start, end, 1);
        }
    }
    #endregion


    public void AddNodesWithCurvature(IModelDescription model, LineDef line, double dist, int firstnode, int lastnode,
                                   bool includelinestart, bool includelineend)
    {
        // 1) For each knuckle, find the curved line associated.
        //    For each line, record the first node associated and the last node associated
        // 2) For each line, record the quadratic nodes.

        SetFirstNodeNumber(includelinestart ? firstnode : (firstnode - 1));
        SetLastNodeNumber(lastnode);
        int position = 0;
        int currentnode = firstnode;
        bool hasmiddle = _estimate.N1 > 2;

        // Keyed by the curved-line id from FindLine, so one part that spans several curved lines
        // can record a start and an end node for each.
        Dictionary<int, int> startnodes = new Dictionary<int, int>();
        Dictionary<int, int> endnodes = new Dictionary<int, int>();

        double searchpos = dist;
        bool isknuckle;
        double knucklepos;
        int quadlineid = line.FindLine(firstnode, out isknuckle, searchpos, out knucklepos);

        // For closed lines, include the start-point.
        if (includelinestart)
        {
            model.AddNodeDirect(
                currentnode, line.GetFromPoint().x, line.GetFromPoint().y, line.GetFromPoint().z, 0);
            ++currentnode;
        }
        // If the area is meshed to curved elements, this node is the start of the
        // middle (curved) area and should be duplicated later.
        if (hasmiddle && _estimate.N0 == 0)
        { startnodes.Add(quadlineid, currentnode); }
        else
        { startnodes.Add(quadlineid, -1); }
        // -1 marks that no end node has been found yet for this curved line.
        endnodes.Add(quadlineid, -1);


        // Include all nodes in this part, except the first (unless includelinestart).
        for (position = 1; position < _estimate.NumNodes; ++position)
        {
            // FindLine gives the curved line holding this global position, whether the position is
            // a knuckle, and the position within that curve (knucklepos).
            searchpos = dist + _estimate.NodePositions[position];
            knucklepos = 0;
            quadlineid = line.FindLine(currentnode, out isknuckle, searchpos, out knucklepos);

            bool isendnode = position == _estimate.NumNodes - 1;
            if (isendnode && includelineend)
            {
                // Write node for end of line, specified explicitly.
                model.AddNodeDirect(
                    currentnode, line.GetToPoint().x, line.GetToPoint().y, line.GetToPoint().z, 0);
                // Note that this triggers the loop to finish, not to skip nodes at place.
            }
            else if (hasmiddle && position > _estimate.N0 && position < _estimate.N0 + _estimate.N1)
            {
                // This node lays in the middle (curved) area and is always skipped; hence no further
                // work is needed. (Curved middle area may be skipped if _estimate.N1 == 2).
            }
            else
            {
                if (position == _estimate.N0)
                {
                    if (startnodes.ContainsKey(quadlineid))
                    { startnodes[quadlineid] = currentnode; }
                    else
                    { startnodes.Add(quadlineid, currentnode); }
                }
                else if (position == _estimate.N0 + _estimate.N1)
                {
                    // Later hits for the same curved line overwrite earlier ones, so the last
                    // boundary node found is kept.
                    if (endnodes.ContainsKey(quadlineid))
                    { endnodes[quadlineid] = currentnode; }
                    else
                    { endnodes.Add(quadlineid, currentnode); }
                }

                // Knuckle nodes are written from their global position:
                if (isknuckle)
                {
                    Vector3d point = line.ModelPointAt(searchpos);
                    model.AddNodeDirect(currentnode, point.x, point.y, point.z, 0);
                }
                else
                {
                    // Write node as curve node:
                    model.AddNodeCurvDirect(currentnode, quadlineid, knucklepos);
                }
            }

            ++currentnode;
        }

        // If there is a middle segment and we found the starts and ends, insert the elements
        // as quadratic:
        if (hasmiddle)
        {
            // Entries still at -1 mean that end was not found; a pair is written only when both
            // sides are known.
            foreach (int qid in startnodes.Keys)
            {
                int start = startnodes[qid];
                int end = -1;
                if (!endnodes.TryGetValue(qid, out end)) { end = -1; }
                if (start != -1 && end != -1)
                { model.AddNodeCurvGenerate(start, end, qid, 1); }
            }
        }
    }

    /// <summary>
    /// Gets whether this part has enough information to refine the mesh or not.
    /// </summary>
    /// <param name="line">The top-level line this part belongs to (so length info is known).</param>
    /// <returns>True if this can refine.</returns>
    public bool IsValid(LineDef line)
    {
        // Written as !(x <= 0) so that a NaN length also fails. A null end position compares false
        // against the line distance and so passes the last test.
        return !(GetLength() <= 0.0)
            && GetNumElements() >= 1
            && GetNumNodes() >= 2
            && !(GetStartPosition() < 0.0 || GetEndPosition() > line.GetLineDistance());
    }

    /// <summary>
    /// Checks if this part complies with constraints.
    /// This function also checks if the part is within bounds relative to the line it belongs to.
    /// This does not, however, guarantee that this part actually belongs to that line. Use the
    /// top-level check function to ensure that.
    /// </summary>
    internal List<string> GetValidationErrors(LineDef line)
    {
        List<String> errors = new List<string>();

        string message = null;
        // Only the first failing check is reported, so the list holds at most one message.
        if (GetLength() <= 0.0)
        {
            message = String.Format(Resources.Strings.MeshSpacerDialogPartLengthIncorrect, this.GetName(), line.GetName());
        }
        else if (GetNumElements() < 1 || GetNumNodes() < 2)
        {
            message = String.Format(Resources.Strings.MeshSpacerDialogPartFewerThan2Nodes, this.GetName(), line.GetName());
        }
        else if (GetStartPosition() < 0.0)
        {
            message = String.Format(Resources.Strings.MeshSpacerDialogPartNegativeStart, this.GetName(), line.GetName());
        }
        else if (GetEndPosition() > line.GetLineDistance())
        {
            message = String.Format(Resources.Strings.MeshSpacerDialogPartPastEnd, this.GetName(), line.GetName());
        }
        else if (!IsValid(line))
        {
            // This covers NaN values.
            message = String.Format(Resources.Strings.MeshSpacerDialogPartCannotRefine, this.GetName(), line.GetName());
        }
        if (message != null) { errors.Add(message); }

        return errors;
    }

    internal void AddExtraLines(IEnumerable<string> messages)
    {
        if (messages == null) { return; }

        foreach (string message in messages)
        {
            // Quotes are removed from each message before storing; a null collection adds nothing.
            _info.Add(CommonOperations.StripQuotes(message, true));
        }
    }
}
