using System;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A set of axes in which points are rotated. <see cref="Global"/> is the model's own axes.
    /// </summary>
    public class AxisSystem
    {
        /// <summary>The global axes of the model.</summary>
        public static readonly AxisSystem Global = new AxisSystem();

        /// <summary>
        /// The point p turned by angle (radians, right hand) about the line through origin that
        /// runs along the X axis; x stays as it is, y and z turn.
        /// </summary>
        public Vector3d RotateX(Vector3d p, Vector3d origin, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double y = p.y - origin.y;
            double z = p.z - origin.z;
            return new Vector3d(p.x, origin.y + y * cos - z * sin, origin.z + y * sin + z * cos);
        }
    }
}
