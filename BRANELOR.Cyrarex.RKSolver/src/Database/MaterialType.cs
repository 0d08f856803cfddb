namespace BRANELOR.Cyrarex.RKSolver.Database
{
    /// <summary>
    /// The material type code stored for each element in a result database.
    /// </summary>
    public enum MaterialType
    {
        Linear = 0,
        NonLinear = 1
    }
}
