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
    }
}
