namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A position (or vector) in model space, in metres.
    /// </summary>
    public struct BRANELORPos
    {
        public BRANELORPos(double x, double y, double z)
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
