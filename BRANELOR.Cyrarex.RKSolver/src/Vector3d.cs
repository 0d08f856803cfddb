/*
 * A mutable three-component double vector with arithmetic operators that return new instances,
 * plus dot and cross products, length, unit vector, angle and tolerance-based comparison. Unit
 * vector and angle divide by the magnitude, so a zero vector yields NaN components. Clone and the
 * copy constructor copy the three doubles into a new object. An implicit conversion hands the
 * vector to WPF's Vector3D.
 */
using System;
using System.Windows.Media.Media3D;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class Vector3d : ICloneable
    {
        public double x, y, z;

        // Constructors
        //
        public Vector3d()
        {
            Zero();
        }

        public Vector3d(double XVal, double YVal, double ZVal)
        {
            x = XVal;
            y = YVal;
            z = ZVal;
        }

        public Vector3d(Vector3d Original)
        {
            Copy(Original);
        }

        // Predefined Vectors
        //
        public static readonly Vector3d Origin = new Vector3d(0, 0, 0);
        public static readonly Vector3d GlobalX = new Vector3d(1, 0, 0);
        public static readonly Vector3d GlobalY = new Vector3d(0, 1, 0);
        public static readonly Vector3d GlobalZ = new Vector3d(0, 0, 1);

        // Utility and Support Functions
        //
        public void Copy(Vector3d CopyFrom)
        {
            x = CopyFrom.x;
            y = CopyFrom.y;
            z = CopyFrom.z;
        }

        public void Zero()
        {
            x = y = z = 0.0;
        }

        // Math Functions
        //
        public static Vector3d operator +(Vector3d A, Vector3d B)
        {
            return new Vector3d(A.x + B.x, A.y + B.y, A.z + B.z);
        }

        public static Vector3d operator -(Vector3d A, Vector3d B)
        {
            return new Vector3d(A.x - B.x, A.y - B.y, A.z - B.z);
        }

        public static Vector3d operator *(Vector3d A, double C)
        {
            return new Vector3d(A.x * C, A.y * C, A.z * C);
        }

        public static Vector3d operator *(double C, Vector3d A)
        {
            return A * C;
        }

        public static Vector3d operator /(Vector3d A, double C)
        {
            return new Vector3d(A.x / C, A.y / C, A.z / C);
        }

        public double DotProduct(Vector3d Other)
        {
            return x * Other.x + y * Other.y + z * Other.z;
        }

        /// <summary>
        /// Right-handed cross product: GlobalX crossed with GlobalY gives (0, 0, 1), and swapping
        /// the operands flips the sign.
        /// </summary>
        public Vector3d CrossProduct(Vector3d Other)
        {
            var cx = y * Other.z - z * Other.y;
            var cy = z * Other.x - x * Other.z;
            var cz = x * Other.y - y * Other.x;

            return new Vector3d(cx, cy, cz);
        }

        public double Magnitude()
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

        public Vector3d UnitVector()
        {
            return this / Magnitude();
        }

        public double AngleBetween(Vector3d Other)
        {
            // Returns radians between zero and pi from the arccosine of the dot product of both
            // unit vectors.
            return Math.Acos(UnitVector().DotProduct(Other.UnitVector()));
        }

        public bool IsOrthogonal(Vector3d Other)
        {
            // Tests the raw dot product against zero with the AlmostEquals extension, without
            // normalising either vector first.
            return DotProduct(Other).AlmostEquals(0.0);
        }

        public object Clone()
        {
            return new Vector3d(this);
        }

        public double Distance(Vector3d Other)
        {
            return (this - Other).Magnitude();
        }

        /// <summary>
        /// Gives the length of the difference in the y-z plane: this (5, 3, 4) against the origin
        /// gives 5. Unlike the 2D version, the result is unsigned.
        /// </summary>
        internal double SpanTo(Vector3d Other)
        {
            //Skip x-index.
            var copy = this - Other;
            copy.x = 0;
            return copy.Magnitude();
        }

        /// <summary>
        /// Signed x difference, this minus Other, the same as the 2D DropTo.
        /// </summary>
        internal double DropTo(Vector3d Other) => x - Other.x;

        /// <summary>
        /// All three components must agree under the AlmostEquals extension.
        /// </summary>
        public bool AlmostEquals(Vector3d Other)
        {
            if (!x.AlmostEquals(Other.x))
                return false;

            if (!y.AlmostEquals(Other.y))
                return false;

            if (!z.AlmostEquals(Other.z))
                return false;

            return true;
        }

        public override string ToString()
        {
            return $"{x.ToStringStandard()}, {y.ToStringStandard()}, {z.ToStringStandard()}";
        }

        /// <summary>
        /// Returns a point on the line I defined with Origin (-Other) and direction "this", at a distance "Distance" 
        /// from "this", within (-Other, this) (e.g. Other should be outside the line, with the result being within
        /// the line)
        /// </summary>
        public Vector3d PointTowards(Vector3d Other, double Distance)
        {
            // Steps from this toward Other by Distance: this (0, 0, 10), Other at the origin and
            // Distance 4 give (0, 0, 6); equal points give NaN.
            var Direction = this - Other;

            Direction = Direction.UnitVector() * Distance;

            return this - Direction;
        }


        /// <summary>
        /// The WPF Vector3D takes the components in the order x, y, z, so the axes are copied
        /// one to one.
        /// </summary>
        public static implicit operator Vector3D(Vector3d ThisObj) => new Vector3D(ThisObj.x, ThisObj.y, ThisObj.z);
    }
}
