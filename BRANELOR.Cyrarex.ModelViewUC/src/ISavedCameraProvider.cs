namespace BRANELOR.Cyrarex.Controls
{
    using System.Collections.Generic;
    using BRANELOR.Cyrarex.DynDispImage;

    /// <summary>
    /// Keeps named camera positions for a <see cref="ModelViewUC"/>. The host program hands one in
    /// through <see cref="ModelViewUC.SavedCameraProvider"/>.
    /// </summary>
    public interface ISavedCameraProvider
    {
        /// <summary>
        /// Stores the camera under the name and returns the name it was stored under.
        /// </summary>
        string SaveCameraPosition(string name, BRANELORDynDispViewCameraDetails cameraDetails);

        /// <summary>
        /// The names of the stored cameras.
        /// </summary>
        IEnumerable<string> CameraPositionNames { get; }

        BRANELORDynDispViewCameraDetails GetCameraPosition(string name);

        void DeleteCameraPosition(string name);
    }
}
