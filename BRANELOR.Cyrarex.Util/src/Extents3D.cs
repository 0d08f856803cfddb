namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The bounding box of a model: the least and greatest coordinate along each axis.
    /// </summary>
    public class Extents3D
    {
        public Extents3D(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
            MinZ = minZ;
            MaxZ = maxZ;
        }

        public double MinX { get; private set; }
        public double MaxX { get; private set; }
        public double MinY { get; private set; }
        public double MaxY { get; private set; }
        public double MinZ { get; private set; }
        public double MaxZ { get; private set; }

        /// <summary>
        /// A separate copy with the same bounds.
        /// </summary>
        public Extents3D Clone()
        {
            return new Extents3D(MinX, MaxX, MinY, MaxY, MinZ, MaxZ);
        }

        /// <summary>
        /// Grows the bounds so that they hold the point (x, y, z).
        /// </summary>
        public void Update(double x, double y, double z)
        {
            if (x < MinX) MinX = x;
            if (x > MaxX) MaxX = x;
            if (y < MinY) MinY = y;
            if (y > MaxY) MaxY = y;
            if (z < MinZ) MinZ = z;
            if (z > MaxZ) MaxZ = z;
        }
    }
}
