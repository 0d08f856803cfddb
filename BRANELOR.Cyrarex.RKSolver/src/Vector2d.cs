/*
 * A mutable two-component double vector with arithmetic operators that each return a new instance,
 * plus dot product, length, unit vector, angle and tolerance-based comparison. Unit vector and
 * angle divide by the magnitude, so a zero vector yields NaN components. An implicit conversion
 * lifts it into a Vector3d with z set to zero.
 */
using System;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class Vector2d : ICloneable
    {
        public double x, y;

        // Constructors
        //
        public Vector2d()
        {
            Zero();
        }

        public Vector2d(double XVal, double YVal)
        {
            x = XVal;
            y = YVal;
        }


        public Vector2d(Vector2d Original)
        {
            Copy(Original);
        }

        // Predefined Vectors
        //
        public static readonly Vector2d Origin = new Vector2d(0, 0);
        public static readonly Vector2d GlobalX = new Vector2d(1, 0);
        public static readonly Vector2d GlobalY = new Vector2d(0, 1);

        // Utility and Support Functions
        //
        public void Copy(Vector2d CopyFrom)
        {
            x = CopyFrom.x;
            y = CopyFrom.y;
        }


        public void Zero()
        {
            x = y = 0.0;
        }

        // Math Functions
        //
        public static Vector2d operator +(Vector2d A, Vector2d B)
        {
            return new Vector2d(A.x + B.x, A.y + B.y);
        }

        public static Vector2d operator -(Vector2d A, Vector2d B)
        {
            return new Vector2d(A.x - B.x, A.y - B.y);
        }

        public static Vector2d operator *(Vector2d A, double C)
        {
            return new Vector2d(A.x * C, A.y * C);
        }

        public static Vector2d operator *(double C, Vector2d A)
        {
            return A * C;
        }

        public static Vector2d operator /(Vector2d A, double C)
        {
            return new Vector2d(A.x / C, A.y / C);
        }

        public double DotProduct(Vector2d Other)
        {
            return x * Other.x + y * Other.y;
        }


        public double Magnitude()
        {
            return Math.Sqrt(x * x + y * y);
        }

        public Vector2d UnitVector()
        {
            return this / Magnitude();
        }

        /// <summary>
        /// Returns radians between zero and pi, from the arccosine of the dot product of both unit
        /// vectors.
        /// </summary>
        public double AngleBetween(Vector2d Other)
        {
            return Math.Acos(UnitVector().DotProduct(Other.UnitVector()));
        }

        public bool IsOrthogonal(Vector2d Other)
        {
            // Compares the raw dot product with zero through the AlmostEquals extension, without
            // normalising either vector first.
            return DotProduct(Other).AlmostEquals(0.0);
        }

        public object Clone()
        {
            return new Vector2d(this);
        }

        public double Distance(Vector2d Other)
        {
            return (this - Other).Magnitude();
        }

        /// <summary>
        /// SpanTo is the signed y difference and DropTo the signed x difference, both this minus
        /// Other.
        /// </summary>
        internal double SpanTo(Vector2d Other) => y - Other.y;
        internal double DropTo(Vector2d Other) => x - Other.x;

        /// <summary>
        /// Both components must match under the AlmostEquals extension for the result to be true.
        /// </summary>
        public bool AlmostEquals(Vector2d Other)
        {
            if (!x.AlmostEquals(Other.x))
                return false;

            if (!y.AlmostEquals(Other.y))
                return false;

            return true;
        }

        public override string ToString() => $"{x.ToString()}, {y.ToString()}";

        /// <summary>
        /// Returns a point on the line I defined with Origin (-Other) and direction "this", at a distance "Distance" 
        /// from "this", within (-Other, this) (e.g. Other should be outside the line, with the result being within
        /// the line)
        /// </summary>
        public Vector2d PointTowards(Vector2d Other, double Distance)
        {
            // Moves from this toward Other by Distance: this (10, 0), Other (0, 0) and Distance 3
            // give (7, 0); equal points give NaN.
            var Direction = this - Other;

            Direction = Direction.UnitVector() * Distance;

            return this - Direction;
        }


        public static implicit operator Vector3d(Vector2d v) => new Vector3d(v.x, v.y, 0.0);
    }
}
