using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A 3D position or direction of doubles; a value type, compared by value. No WPF type is used,
    /// so it runs where WPF is absent.
    /// </summary>
    public struct BRANELORPos
    {
        public BRANELORPos(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// Scales this value to unit length in place; a zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            double length = Length;
            if (length == 0)
                return;

            X /= length;
            Y /= length;
            Z /= length;
        }

        public static BRANELORPos Cross(BRANELORPos a, BRANELORPos b)
        {
            return new BRANELORPos(a.Y * b.Z - a.Z * b.Y,
                                   a.Z * b.X - a.X * b.Z,
                                   a.X * b.Y - a.Y * b.X);
        }

        public static double Dot(BRANELORPos a, BRANELORPos b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static BRANELORPos operator +(BRANELORPos a, BRANELORPos b)
        {
            return new BRANELORPos(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static BRANELORPos operator -(BRANELORPos a, BRANELORPos b)
        {
            return new BRANELORPos(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>
        /// The position transformed by the given transform.
        /// </summary>
        public static BRANELORPos operator *(BRANELORPos p, BRANELORTransform t)
        {
            return t.Transform(p);
        }

        public static bool operator ==(BRANELORPos a, BRANELORPos b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(BRANELORPos a, BRANELORPos b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is BRANELORPos && this == (BRANELORPos)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }
    }
}
