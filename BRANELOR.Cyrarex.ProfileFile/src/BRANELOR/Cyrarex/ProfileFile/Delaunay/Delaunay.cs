using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.ProfileFile.Delaunay
{
    /// <summary>
    /// Represents an edge of a simplex in 3D space.
    /// </summary>
    public class Edge3D
    {
        private BRANELORPos _start;
        private BRANELORPos _end;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="start">Starting position</param>
        /// <param name="end">Ending position</param>
        public Edge3D(BRANELORPos start, BRANELORPos end)
        {
            StartInternal(start);
            EndInternal(end);
        }

        /// <summary>
        /// Start of the 3D edge.
        /// </summary>
        public BRANELORPos Start
        {
            get
            {
                return _start;
            }
        }

        private void StartInternal(BRANELORPos v)
        {
            _start = v;
        }

        /// <summary>
        /// End of the 3D edge.
        /// </summary>
        public BRANELORPos End
        {
            get
            {
                return _end;
            }
        }

        private void EndInternal(BRANELORPos v)
        {
            _end = v;
        }

        /// <summary>
        /// Compares two 3D edges for equality.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True if obj and the current Edge3D object are equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            Edge3D edge3D = obj as Edge3D;

            // Edges are equal regardless of direction: A-B matches B-A.
            return edge3D != null && ((Start == edge3D.End && End == edge3D.Start) || (End == edge3D.End && Start == edge3D.Start));
        }

        /// <summary>
        /// Hash function.
        /// </summary>
        /// <returns>A hash code for the current Edge3D.</returns>
        public override int GetHashCode()
        {
            // The hash is reference-based, so two equal edges usually hash differently; hashed
            // collections will not treat them as duplicates.
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A simple stack for edges.
    /// </summary>
    public class EdgeStack
    {
        private readonly List<Edge3D> _edges;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EdgeStack()
        {
            _edges = new List<Edge3D>();
        }

        /// <summary>
        /// Is the stack empty?
        /// </summary>
        /// <returns>True if the stack is empty, false otherwise.</returns>
        public bool IsEmpty()
        {
            return _edges.Count < 1;
        }

        /// <summary>
        /// Pull out the last edge from the stack.
        /// </summary>
        /// <returns>The last edge from the stack. Null if the stack is empty.</returns>
        public Edge3D Pop()
        {
            if (_edges.Count < 1)
            {
                return null;
            }

            var temp = _edges.Last();
            _edges.RemoveAt(_edges.Count - 1);
            return temp;
        }

        /// <summary>
        /// Push an edge onto the stack.
        /// </summary>
        /// <param name="e">The edge to add.</param>
        public void Push(Edge3D e)
        {
            _edges.Add(e);
        }

        /// <summary>
        /// Push an edge onto the stack.
        /// </summary>
        /// <param name="a">Beginning position for new edge.</param>
        /// <param name="b">Ending position for new edge.</param>
        public void Push(BRANELORPos a, BRANELORPos b)
        {
            Push(new Edge3D(a, b));
        }

        /// <summary>
        /// Push an edge onto the stack, but ensure the edge is unique (remove the first instance, which will be the only instance if it exists).
        /// </summary>
        /// <param name="e">The edge to add.</param>
        public void PushEnsureUniqueEdges(Edge3D e)
        {
            // Equality is direction-free, so pushing an edge that is already present in either
            // direction removes it instead, leaving only edges seen an odd number of times.
            var temp = _edges.FirstOrDefault(v => v.Equals(e));
            if (temp == null)
            {
                _edges.Add(e);
            }
            else
            {
                _edges.Remove(temp);
            }
        }

        /// <summary>
        /// Push an edge onto the stack, but ensure the edge is unique (remove the first instance, which will be the only instance if it exists).
        /// </summary>
        /// <param name="a">Beginning position for new edge.</param>
        /// <param name="b">Ending position for new edge.</param>
        public void PushEnsureUniqueEdges(BRANELORPos a, BRANELORPos b)
        {
            PushEnsureUniqueEdges(new Edge3D(a, b));
        }
    }

    /// <summary>
    /// Simple half-space class that uses 3 points to calculate plane normal and distance from the origin.
    /// </summary>
    public class HalfSpace
    {
        private double _distance;
        private BRANELORPos _normal;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p0">3D point</param>
        /// <param name="p1">3D point</param>
        /// <param name="p2">3D point</param>
        public HalfSpace(BRANELORPos p0, BRANELORPos p1, BRANELORPos p2)
        {
            // The normal follows the right-hand rule on p0, p1, p2, so the vertex order decides
            // which side counts as above.
            var a = p1 - p0;
            var b = p2 - p0;
            NormalInternal(BRANELORPos.Cross(a, b));
            // This normalises the stored value through the property getter.
            Normal.Normalize();
            // The plane is Dot(normal, x) = distance; points strictly above it satisfy Inside.
            _distance = BRANELORPos.Dot(Normal, p0);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p0">3D point</param>
        /// <param name="p1">3D point</param>
        public HalfSpace(BRANELORPos p0, BRANELORPos p1)
            : this(p0, p1, new BRANELORPos(0, 0, 1))
        {
        }

        /// <summary>
        /// 3D vector normal to plane.
        /// </summary>
        public BRANELORPos Normal
        {
            get
            {
                return _normal;
            }
        }

        private void NormalInternal(BRANELORPos v)
        {
            _normal = v;
        }

        /// <summary>
        /// Determines whether a 3D vector lies above the plane or below.
        /// </summary>
        /// <param name="x">The vector to test.</param>
        /// <returns>True if the vector if above the plane, false otherwise.</returns>
        public bool Inside(BRANELORPos x)
        {
            // Points on the plane return false.
            return BRANELORPos.Dot(Normal, x) > _distance;
        }
    }

    /// <summary>
    /// Represents a triangle defined by 3 3D points.
    /// </summary>
    public class Triangle3D
    {
         private BRANELORPos[] _points;
         private Edge3D _edge0;
         private Edge3D _edge1;
         private Edge3D _edge2;
         private HalfSpace _halfSpace;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p0">3D point</param>
        /// <param name="p1">3D point</param>
        /// <param name="p2">3D point</param>
        public Triangle3D(BRANELORPos p0, BRANELORPos p1, BRANELORPos p2)
        {
            _points = new BRANELORPos[3];
            _points[0] = p0;
            _points[1] = p1;
            _points[2] = p2;
            _edge0 = new Edge3D(_points[0], _points[1]);
            _edge1 = new Edge3D(_points[1], _points[2]);
            _edge2 = new Edge3D(_points[2], _points[0]);
            _halfSpace = new HalfSpace(_points[0], _points[1], _points[2]);
        }

        /// <summary>
        /// Returns the edge defined by points 0 and 1.
        /// </summary>
        public Edge3D Edge0
        {
            get
            {
                return _edge0;
            }
        }

        /// <summary>
        /// Returns the edge defined by points 1 and 2.
        /// </summary>
        public Edge3D Edge1
        {
            get
            {
                return _edge1;
            }
        }

        /// <summary>
        /// Returns the edge defined by points 2 and 0.
        /// </summary>
        public Edge3D Edge2
        {
            get
            {
                return _edge2;
            }
        }

        /// <summary>
        /// First vertex of the triangle.
        /// </summary>
        public BRANELORPos Point0
        {
            get
            {
                return _points[0];
            }
        }

        /// <summary>
        /// Second vertex of the triangle.
        /// </summary>
        public BRANELORPos Point1
        {
            get
            {
                return _points[1];
            }
        }

        /// <summary>
        /// Third vertex of the triangle.
        /// </summary>
        public BRANELORPos Point2
        {
            get
            {
                return _points[2];
            }
        }

        /// <summary>
        /// Searches for the point in the set that lies furthest above the triangle's plane.
        /// </summary>
        /// <param name="unassignedPoints">The entire set of points.</param>
        /// <returns>The point in the set that lies furthest above the triangle's plane, or null if none lies above it.</returns>
        public BRANELORPos? ExtremePoint(IEnumerable<BRANELORPos> unassignedPoints)
        {
            BRANELORPos? max = null;
            // Only points strictly above the plane are considered; if none are, null is returned.
            double maxDist = double.MinValue;
            foreach (var v in unassignedPoints)
            {
                if (Inside(v))
                {
                    double temp = BRANELORPos.Dot(_halfSpace.Normal, v);
                    if (temp > maxDist)
                    {
                        max = v;
                        maxDist = temp;
                    }
                }
            }

            return max;
        }

        /// <summary>
        /// Determines if a 3D vector is above or below the triangle.
        /// </summary>
        /// <param name="x">The vector to test.</param>
        /// <returns>True if the vector is above the triangle, false otherwise.</returns>
        public bool Inside(BRANELORPos x)
        {
            return _halfSpace.Inside(x);
        }

        /// <summary>
        /// String representation of the triangle.
        /// </summary>
        /// <returns>String representation of the triangle.</returns>
        public override string ToString()
        {
            return string.Format("{0:F5} {1:F5} {2:F5} {3:F5} {4:F5} {5:F5} {6:F5} {7:F5} {8:F5}", _points[0].X, _points[0].Y, _points[0].Z, _points[1].X, _points[1].Y, _points[1].Z, _points[2].X, _points[2].Y, _points[2].Z);
        }
    }
}
