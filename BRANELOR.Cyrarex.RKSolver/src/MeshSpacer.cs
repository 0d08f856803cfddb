using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;
using System.Collections.ObjectModel;
namespace BRANELOR.Cyrarex.RKSolver
{
    public class MeshSpacer
    {
        /// <summary>
        /// Specifies the spacing factor for mesh estimates
        /// </summary>
        public enum MeshRatio { 
            /// <summary>
            /// Mesh contraction/expansion between elements is 1.5
            /// </summary>
            standard,
            /// <summary>
            /// Mesh contraction/expansion between elements is 1.25
            /// </summary>
            fine,
            /// <summary>
            /// Mesh contraction/expansion between elements is 1.1
            /// </summary>
            superfine 
        }
        /// <summary>
        /// Contains details about a mesh discreation of a line
        /// </summary>
        public class MeshInfo
        {
            private List<double> m_MeshPos;
            /// <summary>
            /// Takes basic parameters and produce MeshInfo object:
            /// Length: the length of the line to discretize
            /// NodePos A collection containing the positions where the nodes will lie along the line.
            /// FirstN  The element number where the mesh contraction/expansion ends.
            /// MidN    The element number where the mesh begins to contract towards a central element.
            /// IsSymmetric: True if the mesh should be symmetric.
            /// </summary>
            public MeshInfo(double TheLength, List<double> NodePos, int FirstN, int MidN, bool IsSymmetric)
            {
                m_MeshPos = NodePos;
                SetLength(TheLength);
                SetN0(FirstN);
                SetN1(MidN);
                SetSymmetric(IsSymmetric);
            }
            /// <summary>
            /// Gets the number of nodes in the mesh.
            /// </summary>
            public int NumNodes
            {
                get { return m_MeshPos == null ? 0 : m_MeshPos.Count; }
            }
            /// <summary>
            /// Gets the number of elements in the mesh.
            /// </summary>
            public int NumElements
            {
                get { return NumNodes > 0 ? NumNodes - 1 : 0; }
            }
            private double m_RodLength;
            /// <summary>
            /// The total length of the line to mesh.
            /// </summary>
            public double Length
            {
                get { return m_RodLength; }
            }
            private void SetLength(double newLength)
            {
                m_RodLength = newLength;
            }
            private int m_NumElementsInSegmentOne;
            /// <summary>
            /// Gets the number of elements in the left (first) segment.
            /// </summary>
            public int N0
            {
                get { return m_NumElementsInSegmentOne; }
            }
            private void SetN0(int num)
            {
                m_NumElementsInSegmentOne = num;
            }
            private int m_NumElementsInMiddleSegment;
            /// <summary>
            /// Gets the number of elements in the middle (second) segment.
            /// </summary>
            public int N1
            {
                get { return m_NumElementsInMiddleSegment; }
            }
            private void SetN1(int num)
            {
                m_NumElementsInMiddleSegment = num;
            }
            /// <summary>
            /// Gets the number of elements in the third segment.
            /// </summary>
            public int N2
            {
                get 
                {
                    // The third segment is whatever remains after N0 and N1. It can be negative if
                    // those two exceed NumElements.
                    return NumElements - (N0 + N1); 
                }
            }
            /// <summary>
            /// Gets a read-only collection containing the position where each node lies along the length of the line.
            /// </summary>
            public ReadOnlyCollection<double> NodePositions
            {
                get { return new ReadOnlyCollection<double>(m_MeshPos); }
            }
            private bool m_IsSymmetric;
            /// <summary>
            /// Gets whether the mesh is symmetric.
            /// </summary>
            public bool Symmetric
            {
                get { return m_IsSymmetric; }
            }
            private void SetSymmetric(bool toSet)
            {
                m_IsSymmetric = toSet;
            }

            /// <summary>
            /// Scans the nodes in order and stops at the first node whose distance grows. This
            /// relies on positions increasing, so the first local minimum is the closest node.
            /// </summary>
            private int _closestNodeTo(double Position)
            {
                if (NodePositions == null)
                    return -1;
                double lastDiff = Math.Abs(NodePositions[0] - Position);
                int closestNode = 0;
                for (int node = 1; node < NumNodes; ++node)
                {
                    double newDiff = Math.Abs(NodePositions[node] - Position);
                    if ( newDiff < lastDiff )
                    {
                        lastDiff = newDiff;
                        closestNode = node;
                    }
                    else if (newDiff > lastDiff)
                        break;
                }
                return closestNode;
            }
            /// <summary>
            /// Gets the length of the element whose end node is nearest the given position.
            /// </summary>
            /// <param name="Position">The location along the length of the line. Should be from 0 to Length.</param>
            public double ElementLengthAt( double Position)
            {
                // With fewer than two nodes there is no element length, so 1.0 is returned.
                if (NodePositions == null || NodePositions.Count < 2)
                    return 1.0;
                if (Position < 0.0 || DoubleComparer.AlmostEquals(Position, 0.0))
                    return NodePositions[1] - NodePositions[0];
                else if (Position > Length || DoubleComparer.AlmostEquals(Position, Length))
                {
                    return NodePositions[NumNodes - 1] - NodePositions[NumNodes - 2];
                }
                else
                {
                    for (int i = 1; i < NumNodes; ++i)
                    {
                        // Elements are half-open, [start, end), so a position lying exactly on a
                        // node belongs to the element that begins there.
                        if ( NodePositions[i - 1] <= Position && NodePositions[i] > Position   )
                            return NodePositions[i] - NodePositions[i - 1];
                    }
                }
                return 1.0;
            }
            private double elementLengthAt(int ElementNode)
            {
                if (ElementNode < 0 || ElementNode > NumNodes - 2 || NodePositions == null)
                    return 0.0;
                return NodePositions[ElementNode + 1] - NodePositions[ElementNode];

            }
        }
        /// <summary>
        /// Estimates a 3 segment grid spacing to fill a line of the given length
        /// </summary>
        /// <param name="length">The length of the line</param>
        /// <param name="length0">The length of a single element at the first node</param>
        /// <param name="lengthMid">The ideal length of a single element in the central region</param>
        /// <param name="lengthN">the length of a single element at the last node</param>
        /// <param name="ratio">The spacing factor</param>
        /// <returns>The grid that was created to fill the line.</returns>
        public static MeshInfo Estimate(double length, double length0, double lengthMid, double lengthN, MeshRatio ratio)
        {
            double mu = _muFromRatio(ratio);
            // Lines no longer than the end element, or within 0.001 of it, get a single element
            // spanning the whole length, so the mesh is {0, length} with N0 = 1 and N1 = 0.
            if (length < length0 || DoubleComparer.AlmostEquals(length, length0, 0.001))
            {
                List<double> SinglePos = new List<double>();
                SinglePos.Add(0.0);
                SinglePos.Add(length);
                return new MeshInfo(length, SinglePos, 1, 0, false);
            }
            int NMin = 2; //Minimum number of elements
            //In the case that all the left over space will be in the middle segment, then the llength of the middle
            //should be at least the minimum of the 3 segment lengths.
            int NMax = Math.Max((int)(length / Math.Min(Math.Min(length0, lengthN), lengthMid)), NMin); //Maximum number of elementsl
            // When all three sizes agree within 0.0001, no grading is needed and the line is split
            // into NMax equal elements.
            if (DoubleComparer.AlmostEquals(length0, lengthMid, 0.0001) && DoubleComparer.AlmostEquals(length0, lengthN, 0.0001) )
                return _simpleFit(length, NMax);
            double mu0 = 0.0; //should be either mu or inverse of mu depending on mid vs 0
            double muN = 0.0; //same regarding mid v n
            // The growth factor is inverted when the middle size is smaller than the end size, so
            // that each step of the series moves from the end size towards the middle size.
            if (lengthMid > length0)
                mu0 = mu;
            else
                mu0 = 1.0 / mu;
            if (lengthMid > lengthN)
                muN = mu;
            else
                muN = 1.0 / mu;
            // These are the element counts needed to grow from each end size to the middle size.
            // For example, length0 = 1, lengthMid = 2 and mu = 1.5 give log(2)/log(1.5) = 1.71,
            // truncated to 1, plus 1, which is 2.
            int n0Min = (int)(Math.Log(lengthMid / length0) / Math.Log(mu0)) + 1;
            int nNMin = (int)(Math.Log(lengthMid / lengthN) / Math.Log(muN)) + 1;
            // This is the geometric series sum length0 * (1 - mu0^n) / (1 - mu0), the span taken
            // by the graded end section. For example, 1 * (1 - 1.5^2) / (1 - 1.5) = 2.5.
            double firstSection = length0 * ((1 - Math.Pow(mu0, n0Min)) / (1 - mu0));
            double lastSection = lengthN * ((1 - Math.Pow(muN, nNMin)) / (1 - muN));
            double minSectionLength = firstSection + lastSection;
            MeshInfo newMesh = null;
            // If less than one middle element fits between the two graded end sections, the mesh
            // is built from two graded sections with no middle segment.
            if (length - minSectionLength < lengthMid)
            {
                newMesh = EstimateNoMid(length, length0, lengthN, mu);
            }
            else
            {

                //We need to vary NGuess to see what produces the best result

                newMesh = EstimateFullFit(length, length0, lengthMid, lengthN, mu, NMin, NMax);
                
            }
            // Both estimators may return null. A failed estimate falls back to a single element
            // over the whole line.
            if (newMesh == null)
            {
                List<double> Pos = new List<double>();
                Pos.Add(0.0);
                Pos.Add(length);
                newMesh = new MeshInfo(length, Pos, 1, 0, false);
            }
            return newMesh;
        }
        static double _muFromRatio(MeshRatio ratio)
        {
            switch (ratio)
            {
                case MeshRatio.fine:
                    return 1.25;
                case MeshRatio.superfine:
                    return 1.1;
                case MeshRatio.standard:
                // Unknown ratio values fall back to the standard factor of 1.5.
                default:
                    return 1.5;
            }
        }
        //A length that can be fit into segments of the given nominal length perfectly.
        static MeshInfo _simpleFit(double length, int NElements)
        {
            double elementLen = length / NElements;

            List<double> locations = new List<double>();
            double runningLength = 0;
            for (int i = 0; i < NElements; ++i)
            {
                locations.Add(runningLength);
                runningLength += elementLen;
            }
            locations.Add(length);
            return new MeshInfo(length, locations, NElements, 0, false);
        }
        /// <summary>
        /// Steps the element count from length / lengthMid, up while the first element is longer
        /// than length0 and down while it is not. It stops when the in-range state flips. On
        /// stepping out of range it keeps the last in-range result; on stepping into range it keeps
        /// the current one. The loop also ends when the count leaves [NMin, NMax], and the last
        /// computed mesh is kept.
        /// </summary>
        static MeshInfo EstimateFullFit(double length, double length0, double lengthMid, double lengthN, double mu, int NMin, int NMax)
        {
            //We need to see which number of elements yields to the smallest
            //difference between middle element length and the real middle element length.
            //This way we fit nicely no matter what.

            bool firstRun = true;
            bool prevOutOfRange = false;
            List<double> bestSoFar = null;
            List<double> current = null;
            int N0 = 1;
            int N1 = 0;
            int BestN0 = N0, BestN1 = N1;
            
            int NGuess = Math.Max(NMin, (int)(length / lengthMid));
            // Symmetry is set only when the two end sizes are exactly equal, with no tolerance.
            bool symmetric = lengthN == length0;
            while (NGuess >= NMin && NGuess <= NMax)
            {
                bool outOfRange = false;

                current = EstimateFullFitStage2(length, length0, lengthMid, lengthN, NGuess, out N0, out N1, mu);

                // The first element of the solved mesh must not be longer than the requested start
                // size. This is the only test of fit that the search uses.
                outOfRange = current[1] - current[0] > length0;

                if (firstRun)
                {
                    prevOutOfRange = outOfRange;
                    bestSoFar = current;
                    BestN0 = N0;
                    BestN1 = N1;
                    firstRun = false;
                }
                if (outOfRange && !prevOutOfRange)
                {
                    //We are outside the allowed N range.
                    current = bestSoFar;
                    N0 = BestN0;
                    N1 = BestN1;
                    break;
                }
                else if (!outOfRange && prevOutOfRange)
                {
                    //We came from an invalid range and are now entering the valid range
                    break;
                }
                else if (outOfRange)
                {
                    //Choose a higher number of elements
                    NGuess += 1;
                }
                else
                {
                    //Choose a lower number of elements
                    NGuess -= 1;
                }
                // The result of this step is remembered so that it can be restored if the next
                // step leaves the valid range.
                prevOutOfRange = outOfRange;
                bestSoFar = current;
                BestN0 = N0;
                BestN1 = N1;
            }
            return new MeshInfo(length, current, N0, N1, symmetric);
        }
        /// <summary>
        /// Estimates the optimal mesh spacing for the given length when there will not be a 3rd segment
        /// despite the presence of two.
        /// </summary>
        /// <param name="length">The length of the line</param>
        /// <param name="length0">The length of a single element at the first node</param>
        /// <param name="lengthN">The length of a single element at the last node</param>
        /// <param name="mu">The spacing factor</param>
        /// <returns>The grid that was created to fill the line.</returns>
        public static MeshInfo EstimateNoMid(double length, double length0, double lengthN, double mu)
        {
            bool firstRun = true;
            bool prevOutOfRange = false;
            List<double> bestSoFar = null;
            List<double> current = null;
            int NMin = 2;
            int NMax = (int)(length / Math.Min(length0, lengthN));
            int L = NMax / 2;
            // Fewer than two elements of the smaller end size fit, so a single element is
            // returned.
            if (NMax < 2)
            {
                List<double> Pos = new List<double>();
                Pos.Add(0.0);
                Pos.Add(length);
                return new MeshInfo(length, Pos, 1, 0, false);
            }
            if (L < 2)
                L = 2;
            while (L >= NMin && L <= NMax)
            {
                bool outOfRange = false;
                current = EstimateNoMidStage2(length, length0, lengthN, L, mu);
                int numEle = current.Count;
                double firstElementL = current[1] - current[0];
                double lastElementL = current[numEle - 1] - current[numEle - 2];
                outOfRange = (firstElementL > length0 || lastElementL > lengthN);
                if (firstRun)
                {
                    prevOutOfRange = outOfRange;
                    bestSoFar = current;
                    firstRun = false;
                }
                if (outOfRange && !prevOutOfRange)
                {
                    //We are outside the allowed N range.
                    current = bestSoFar;
                    break;
                }
                else if (!outOfRange && prevOutOfRange)
                {
                    //We came from an invalid range and are now entering the valid range
                    break;
                }
                else if (outOfRange)
                {
                    //Choose a higher number of elements
                    L += 1;
                }
                else
                {
                    //Choose a lower number of elements
                    L -= 1;
                }
                prevOutOfRange = outOfRange;
                bestSoFar = current;
            }
            // The first value in N0 is the element count, which is the node count minus one.
            return new MeshInfo(length, current, current.Count - 1, 0, false);
            
        }
        /// <summary>
        /// Estimate the ideal mesh
        /// </summary>
        public static List<double> EstimateNoMidStage2(double length, double length0, double lengthN, int NGuess, double mu)
        {
            // This is the per-element factor that, over NGuess - 1 steps, takes the size from
            // length0 to lengthN. It needs NGuess >= 2, because NGuess = 1 divides by zero.
            double muMax = Math.Pow(lengthN / length0, 1.0 / (NGuess - 1));
            // Takes the smaller of mu divided by and times the end-size factor. This is at most mu
            // whenever muMax >= 1, and more generally it is at most mu * muMax.
            double muUsed = Math.Min(mu / muMax, mu * muMax);
            double[] elDenominators = _calculateElementDenominators(NGuess, muUsed);
            double[,] A = new double[NGuess, NGuess];
            double[,] B = new double[NGuess, 1];
            //Fill in the coefficients.
            List<double> Positions = new List<double>();
            for (int i = 0; i < NGuess; ++i)
            {
                double elementCoeff = 1.0 / (Math.Pow(muMax, i) * elDenominators[i]);

                if (i == 0)
                {
                    A[i, i] = elementCoeff * -1.0;
                }
                else if (i == NGuess - 1)
                {
                    A[i, i - 1] = elementCoeff;

                    // The final equation ties the last interior node to the fixed end at length,
                    // so length moves to the right-hand side.
                    B[i, 0] = elementCoeff * length;
                }
                else
                {
                    A[i, i - 1] = elementCoeff;
                    A[i, i] = elementCoeff * -1.0;
                }
                A[i, NGuess - 1] = -1.0;
            }
            Positions.Add(0.0);
            // GaussSolver.Solve leaves the solution in B. Its first NGuess - 1 rows hold the
            // interior node positions.
            if (GaussSolver.Solve(A, B))
            {
                for (int i = 0; i < NGuess - 1; ++i)
                {
                    Positions.Add(B[i, 0]);
                }

            }
            Positions.Add(length);
            return Positions;
        }
        /// <summary>
        /// Gets the denominators for calculating the length of each element of a given number of mesh segments.
        /// </summary>
        static double[] _calculateElementDenominators(int NGuess, double muUsed)
        {
            double[] elDenominators = new double[NGuess];
            elDenominators[0] = 1.0;
            elDenominators[NGuess - 1] = 1.0;
            for (int i = 1; i < NGuess / 2; ++i)
            {
                elDenominators[i] = elDenominators[i - 1] * muUsed;
            }
            for (int i = NGuess - 2; i >= NGuess / 2; --i)
            {
                elDenominators[i] = elDenominators[i + 1] * muUsed;
            }
            return elDenominators;
        }
        /// <summary>
        /// Works out the element counts N0 (graded from the start), N1 (uniform middle) and N2
        /// (graded to the end) for NGuess elements. The uniform middle run is solved as one unknown
        /// block and then split evenly, so the system has N0 + N2 + 1 rows, or N0 + N2 when N1 is
        /// 0.
        /// </summary>
        static List<double> EstimateFullFitStage2(double length, double length0, double lengthMid, double lengthN, int NGuess, out int FirstN, out int MidN, double mu)
        {
            double y = lengthMid;
            double muIterator = lengthMid > length0 ? mu : 1.0 / mu;
            double muIterator2 = lengthMid > lengthN ? mu : 1.0 / mu;
            int N0 = (int)(Math.Log(y / length0) / Math.Log(muIterator)) + 1;
            int N2 = (int)(Math.Log(y / lengthN) / Math.Log(muIterator2)) + 1;
            // If the two graded ends alone need more than NGuess elements, the start section
            // grades directly towards lengthN and the end section takes whatever remains, clamped
            // to zero.
            if (NGuess < N0 + N2)
            {
                muIterator = lengthN > length0 ? mu : 1.0 / mu;
                muIterator2 = length0 > lengthN ? mu : 1.0 / mu;
                N0 = (int)(Math.Log(lengthN / length0) / Math.Log(muIterator)) + 1;
                N2 = NGuess - N0;
                if (N2 < 0)
                    N2 = 0;
                if (N0 + N2 > NGuess)
                {
                    N0 = NGuess;
                    N2 = 0;
                }

            }
            int N1 = NGuess - (N0 + N2);
            FirstN = N0;
            MidN = N1;
            int TotalSegments = N0 + ((N1 > 0) ? 1 : 0) + N2;
            int MidTotalSegments = NGuess - N0 - N2;

            double A_ratio = 1.0;
            // The middle block's coefficient is scaled by the number of uniform elements, so the
            // block spans MidTotalSegments middle elements. When there is no middle block it
            // reduces to A_ratio.
            double B_ratio = MidTotalSegments > 0 ? A_ratio * ((length0) / (lengthMid * MidTotalSegments)) : A_ratio;
            double C_ratio = A_ratio * (length0 / lengthN);
            //Create coefficents
            double[,] A = new double[TotalSegments, TotalSegments];
            double[,] B = new double[TotalSegments, 1];
            List<double> Positions;
            for (int i = 0; i < TotalSegments; ++i)
            {

                //Get numerator coefficient for this position
                double Ci = A_ratio;
                if (i < N0)
                {

                    Ci = A_ratio * Math.Pow(1.0 / muIterator, i);
                }
                else if (i == N0)
                {
                    Ci = B_ratio;
                }
                else
                {
                    Ci = C_ratio * Math.Pow(1.0 / muIterator2, TotalSegments - 1 - i);
                }
                if (i == 0)
                {
                    A[i, i] = -1.0 * Ci;
                    A[i, TotalSegments - 1] = -1.0;
                }
                else if (i == TotalSegments - 1)
                {
                    A[i, i - 1] = Ci;

                    B[i, 0] = Ci * length;
                    A[i, i] = -1;
                }
                else
                {
                    A[i, i - 1] = Ci;
                    A[i, i] = -1.0 * Ci;
                    A[i, TotalSegments - 1] = -1.0;
                }
            }

            Positions = new List<double>();
            Positions.Add(0.0);
            if (GaussSolver.Solve(A, B))
            {
                for (int i = 0; i < TotalSegments - 1; ++i)
                {
                    // At the middle block, the two solved bounding positions are expanded into
                    // MidTotalSegments evenly spaced nodes. For example, bounds 4 and 10 with 3
                    // segments give 6, 8 and 10. If N0 is 0 this reads B[-1] and throws.
                    if (i == N0 && MidTotalSegments > 0)
                    {
                        double valueLeft = B[i - 1, 0];
                        double valueRight = B[i, 0];
                        double diff = valueRight - valueLeft;
                        for (int j = 1; j <= MidTotalSegments; ++j)
                        {
                            double val = valueLeft + (diff * ((double)j / MidTotalSegments));
                            Positions.Add(val);
                        }
                    }
                    else
                    {
                        Positions.Add(B[i, 0]);
                    }
                }


            }

            // The end node is always appended as exactly length, whether or not the solve
            // succeeded.
            Positions.Add(length);
            return Positions;

        }

    }
}
