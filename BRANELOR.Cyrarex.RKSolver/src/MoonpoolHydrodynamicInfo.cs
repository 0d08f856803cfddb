/*
 * Hydrodynamic coefficient set whose constructor starts every coefficient as null, with a
 * five-value setter that forwards to the base seven-value SetValues.
 */
namespace BRANELOR.Cyrarex.RKSolver
{
    public class MoonpoolHydrodynamicInfo : ConstantHydrodynamicInfo
    {
        public MoonpoolHydrodynamicInfo()
        {
            SetValues(NormalDrag: null, TangentialDrag: null, NormalInertia: null, TangentialAddedMass: null, NormalAddedMass: null);
        }

        /// <summary>
        /// Set normal and tanential coefficients to the same value.
        /// </summary>
        public void SetValues(float? NormalDrag, float? TangentialDrag, float? NormalInertia
                            , float? TangentialAddedMass, float? NormalAddedMass)
        {
            // The base overload's two extra trailing parameters are always passed as null here.
            SetValues(NormalDrag, TangentialDrag, NormalInertia
                    , TangentialAddedMass, NormalAddedMass, null, null);
        }
    }
}
