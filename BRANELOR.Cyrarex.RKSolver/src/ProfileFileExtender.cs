/*
 * Places a compiled profile file into a model description. It turns an offset, a start position
 * and a yaw into a world point and two axis directions. It registers these as a vessel or body
 * profile position, then hands over the compiled profile with its height, length and width.
 */
using System;
using System.Collections.Generic;
using BRANELOR.Cyrarex.ProfileFile;
using System.Windows.Media.Media3D;
using BRANELOR.Cyrarex.ProfileFile.ProfileGeometry;

namespace BRANELOR.Cyrarex.RKSolver
{
    public static class ProfileFileExtender
    {
        /// <summary>
        /// Convert to Vertices, VertexIndices, VertexColors and Edges
        /// </summary>
        /// <param name="type">1 for _pro.dat or 2 for _raft.dat</param>
        /// <param name="size">height, length and width</param>
        public static void Generate(this ProfileFile.ProfileFile pf, int type, int id, IModelDescription modelDesc, Vector3D? size, Vector3D? copOffset, Vector3D initialPos, double initialYaw)
        {
            if (copOffset == null)
                copOffset = new Vector3D(0, 0, 0);

            // An explicit size is read as X for height, Y for length and Z for width; without one,
            // all three come from the profile's auxiliary info.
            float height, length, width;
            if (size != null)
            {
                height = (float)size.Value.X;
                length = (float)size.Value.Y;
                width = (float)size.Value.Z;
            }
            else
            {
                height = (float)pf.AuxiliaryInfo.Height;
                length = (float)pf.AuxiliaryInfo.Length;
                width = (float)pf.AuxiliaryInfo.Width;
            }

            var overRides = new Dictionary<int, ProfileFile.AuxiliaryInfo.AuxNodeInfo>();
            // WPF's AxisAngleRotation3D takes its angle in degrees. The axis here is X, so the
            // offset, the Y long axis and the Z up axis all turn about X.
            var rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), initialYaw));
            Point3D cop = rotation.Transform((Point3D)copOffset.Value) + initialPos;
            Vector3D long_axis = rotation.Transform(new Vector3D(0, 1, 0));
            Vector3D up_axis = rotation.Transform(new Vector3D(0, 0, 1));
            const float diameter = 1;
            // Any type other than 1 or 2 registers no position, but the profile file is still
            // added below.
            if (type == 1) //vessel
                modelDesc.AddVesselProfilePosition(id, (float)cop.X, (float)cop.Y, (float)cop.Z, diameter, 0, 0, (float)long_axis.X, (float)long_axis.Y, (float)long_axis.Z, (float)up_axis.X, (float)up_axis.Y, (float)up_axis.Z);
            else if (type == 2) //body
                modelDesc.AddBodyProfilePosition(id, (float)cop.X, (float)cop.Y, (float)cop.Z, diameter, 0, 0, (float)long_axis.X, (float)long_axis.Y, (float)long_axis.Z, (float)up_axis.X, (float)up_axis.Y, (float)up_axis.Z);

            modelDesc.AddProfileFile(type, id, pf.Compile(), height, length, width);//hlw
        }
    }
}
