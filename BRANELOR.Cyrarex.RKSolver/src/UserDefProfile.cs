using System;
using System.Windows.Media.Media3D;
using BRANELOR.Cyrarex.ProfileFile;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A body or vessel profile of a keyword file (USERDEF_PROFILE): a profile file, or one of the
    /// standard profiles by name, placed at a centre with an optional size and rotation. The name
    /// (body name or vessel friction) and the orientation have no part in the placement.
    /// </summary>
    internal sealed class UserDefProfile
    {
        /// <summary>What the profile belongs to; the values are the profile types of the model.</summary>
        public enum Type
        {
            VESSEL = 1,
            BODY = 2
        }

        /// <summary>FILESOURCE value that takes the profile from FILENAME.</summary>
        private const string FileSourceFileName = "FILENAME";

        private readonly string dataSource;
        private readonly string fileName;
        private readonly Type type;
        private readonly int number;
        private readonly Vector3D? size;
        private readonly Vector3D centre;
        private readonly double rotation;

        public UserDefProfile(string dataSource, string fileName, Type type, int number, string name,
                              Vector3D? size, Vector3D centre, double rotation, Vector3D? orientation)
        {
            this.dataSource = dataSource;
            this.fileName = fileName;
            this.type = type;
            this.number = number;
            this.size = size;
            this.centre = centre;
            this.rotation = rotation;
        }

        /// <summary>
        /// Adds the profile to the model: placed and compiled (Panels), or handed on as the
        /// compiled file (BinaryData). A profile that cannot be read adds nothing.
        /// </summary>
        public void Generate(IModelDescription model, ModelCountTracker tracker, ProfileGenOption option)
        {
            ProfileFile.ProfileFile profile = null;
            if (string.Equals(dataSource, FileSourceFileName, StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(fileName))
                    profile = ProfileFileManager.GetProfileFile(fileName);
            }
            else if (!string.IsNullOrEmpty(dataSource))
            {
                profile = ProfileFileManager.GetStandardProfileFile(dataSource);
            }
            if (profile == null || profile.AuxiliaryInfo == null)
                return;

            if (option == ProfileGenOption.BinaryData)
            {
                model.AddBinaryData((int)type, number, profile.Compile());
                return;
            }

            int id = type == Type.VESSEL ? tracker.GetNextProfileVesselId() : tracker.GetNextProfileBodyId();
            profile.Generate((int)type, id, model, size, null, centre, rotation);
        }
    }
}
