namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// One step of rotation about a global axis, as sent to the native OnRotate.
    /// </summary>
    public enum RotationTypes
    {
        RotateXPositive,
        RotateXNegative,
        RotateYPositive,
        RotateYNegative,
        RotateZPositive,
        RotateZNegative
    }
}
