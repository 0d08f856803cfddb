/*
 * Holds hydrodynamic coefficient sets keyed by Reynolds number, each stored as a pair of that
 * number and a separate constant coefficient set.
 */
using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class ReynoldsHydrodynamicInfo : HydrodynamicInfo
    {
        private List<Tuple<float, ConstantHydrodynamicInfo>> hydro_coeffs = new List<Tuple<float, ConstantHydrodynamicInfo>>();

        public ReynoldsHydrodynamicInfo()
        {
        }

        /// <summary>
        /// Drag and Inertial coefficients for each Reynolds Number
        /// </summary>
        public List<Tuple<float, ConstantHydrodynamicInfo>> HydroCoeffs
        {
            get { return hydro_coeffs; }
        }

        /// <summary>
        /// Add Re coefficients
        /// </summary>
        public void AddCoefficients(float Re, float? NormalDrag, float? TangentialDrag, float? NormalInertia
                                  , float? TangentialAddedMass, float? NormalAddedMass)
        {
            // Each call appends a new pair. Entries keep insertion order and are neither sorted
            // nor checked for a repeated Reynolds number, and the base setter's last two arguments
            // are passed as null.
            ConstantHydrodynamicInfo c_info = new ConstantHydrodynamicInfo();
            c_info.SetValues(NormalDrag, TangentialDrag, NormalInertia, TangentialAddedMass, NormalAddedMass, null, null);
            hydro_coeffs.Add(new Tuple<float, ConstantHydrodynamicInfo>(Re, c_info));
        }
    }
}
