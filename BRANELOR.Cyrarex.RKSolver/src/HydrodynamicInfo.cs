namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Base class to allow for multiple types of hydrodynamic handling for line elements
    /// </summary>
    public abstract class HydrodynamicInfo
    {
        /// <summary>
        /// Protected so that only subclasses can be created.
        /// </summary>
        protected HydrodynamicInfo()
        {
        }
    }
}
