/*
 * Static single-precision calculations for a pipe section: wall axial force, axial, hoop and
 * bending stresses, two von Mises combinations and resultant magnitudes. The bending-stress
 * methods can fill a four-element array holding the larger outer value, the smaller outer value
 * and the inner value paired with each; this is the layout VonMisesStress reads. Most methods
 * check their divisors and fall back to 0 for the affected term instead of dividing.
 */
using System;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Calculation functions (static methods) using standard methodology
    /// </summary>
    public static class StandardForceCalculator
    {
        /// <summary>
        /// Adds internal pressure acting on the bore area and subtracts external pressure acting on
        /// the outer area. For example, Do = 1, Di = 0, pe = 100 and Te = 0 give −100·π/4 ≈ −78.5.
        /// </summary>
        public static float AxialForce(float outerDiam, float innerDiam, float effectiveTension, float extPressure, float intPressure)
        {
            return (float)(effectiveTension + Math.Pow(innerDiam, 2.0) * (Math.PI / 4.0) * intPressure - Math.Pow(outerDiam, 2.0) * (Math.PI / 4.0) * extPressure);
        }

        public static float AxialStress(float axialForce, float area)
        {
            // Only an area of exactly 0 is caught and returns 0 instead of dividing.
            if (area == 0.0f)
            {
                return 0.0f;
            }
            else
            {
                return axialForce / area;
            }
        }

        public static float BendingRadius(float curvY, float curvZ)
        {
            float resultantCurvature = ResultantCurvature(curvY, curvZ);
            // Zero curvature and any radius above 999.999 are both reported as 999.999. For
            // example, curvature 0.0005 gives 2000, which is then capped.
            float rb = resultantCurvature == 0.0f ? 999.999f : 1 / resultantCurvature;
            if (rb > 999.999f)
            {
                rb = 999.999f;
            }
            return rb;
        }

        /// <summary>
        /// Returns the outer radius times the resultant curvature. With alpha = atan(y/z) the two
        /// projections come out as ±r·d, and the larger is taken whatever the sign of z. When |z| ≤
        /// 1e-10, alpha is π/2 and the result is |y|·d.
        /// </summary>
        public static float BendingStrain(float outerDiam, float innerDiam, float yCurv, float zCurv)
        {
            var d = outerDiam / 2.0f;
            var alpha = (float)Math.PI / 2;
            if (Math.Abs(zCurv) > 1e-10)
            {
                alpha = (float)Math.Atan(yCurv / zCurv);
            }

            var strain1 = (float)(yCurv * Math.Sin(alpha) * d + zCurv * Math.Cos(alpha) * d);
            var strain2 = (float)(yCurv * Math.Sin(alpha + Math.PI) * d + zCurv * Math.Cos(alpha + Math.PI) * d);

            return Math.Max(strain1, strain2);
        }

        public static float LinearBendingStress(float outerDiam, float innerDiam, float iyy, float izz, float bmy, float bmz, bool calcInner, float[] allValues)
        {
            bool calcAllValues = allValues != null && allValues.GetLength(0) == 4;
            float alpha = (float)Math.Atan2(bmy, bmz);
            float iyyOuter = 0;
            float izzOuter = 0;
            float iyyInner = 0;
            float izzInner = 0;

            if (iyy > 0)
            {
                iyyOuter = outerDiam / (2 * iyy);
                if (calcInner)
                {
                    iyyInner = innerDiam / (2 * iyy);
                }
            }

            if (izz > 0)
            {
                izzOuter = outerDiam / (2 * izz);
                if (calcInner)
                {
                    izzInner = innerDiam / (2 * izz);
                }
            }

            float bmComputedOuter1 = (float)(bmy * Math.Sin(alpha) * iyyOuter + bmz * Math.Cos(alpha) * izzOuter);
            float bmComputedOuter2 = (float)(bmy * Math.Sin(alpha + Math.PI) * iyyOuter + bmz * Math.Cos(alpha + Math.PI) * izzOuter);

            float bmComputedInner1 = 0;
            float bmComputedInner2 = 0;

            // Inner-fibre values are computed only when calcInner is set; otherwise they stay 0 in
            // the results.
            if (calcInner)
            {
                bmComputedInner1 = (float)(bmy * Math.Sin(alpha) * iyyInner + bmz * Math.Cos(alpha) * izzInner);
                bmComputedInner2 = (float)(bmy * Math.Sin(alpha + Math.PI) * iyyInner + bmz * Math.Cos(alpha + Math.PI) * izzInner);
            }

            float bending1 = 0;
            float bending2 = 0;
            float inner1 = 0;
            float inner2 = 0;

            // The ordering puts the larger outer value first and keeps each inner value paired
            // with its own side, so allValues[2] belongs to the same side as allValues[0].
            if (bmComputedOuter1 > bmComputedOuter2)
            {
                bending1 = bmComputedOuter1;
                bending2 = bmComputedOuter2;
                inner1 = bmComputedInner1;
                inner2 = bmComputedInner2;
            }
            else
            {
                bending1 = bmComputedOuter2;
                bending2 = bmComputedOuter1;
                inner1 = bmComputedInner2;
                inner2 = bmComputedInner1;
            }

            // allValues is filled only when its length is exactly 4; otherwise it is left
            // unchanged and only the return value is produced.
            if (calcAllValues)
            {
                allValues[0] = bending1;
                allValues[1] = bending2;
                allValues[2] = inner1;
                allValues[3] = inner2;
            }

            return bending1;
        }

        /// <summary>
        /// Uses the same side ordering and allValues layout as LinearBendingStress. Here each
        /// fibre's strain, its radius times the resultant curvature (positive on one side, negative
        /// on the other), is turned into stress through the strain–stress table via CalcStress.
        /// Returns 0 when either table is null or not numTablePoints long.
        /// </summary>
        public static float NonLinearBendingStress(float outerDiam, float innerDiam,
            float[] strainValues, float[] stressValues, int numTablePoints, float localYCurv, float localZCurv,
            bool calcInner, float[] allValues)
        {
            if (strainValues == null || stressValues == null || strainValues.GetLength(0) != numTablePoints || stressValues.GetLength(0) != numTablePoints )
                return 0.0f;

            bool calcAllValues = allValues != null && allValues.GetLength(0) == 4;
            float alpha = (float)Math.Atan2(localYCurv, localZCurv);
            float d = outerDiam/2;
            float id = innerDiam/2;
            float curvMag1 = (float)(localYCurv*Math.Sin(alpha)*d + localZCurv*Math.Cos(alpha)*d);
            float curvMag2 = (float)(localYCurv*Math.Sin(alpha + Math.PI)*d + localZCurv*Math.Cos(alpha + Math.PI)*d);

            float curvMagInner1 = 0f;
            float curvMagInner2 = 0f;

            if (calcInner)
            {
                curvMagInner1 = (float) (localYCurv*Math.Sin(alpha)*id + localZCurv*Math.Cos(alpha)*id);
                curvMagInner2 = (float) (localYCurv*Math.Sin(alpha + Math.PI)*id + localZCurv*Math.Cos(alpha + Math.PI)*id);
            }

            float stress1 = CalcStress(strainValues, stressValues, curvMag1, numTablePoints);
            float stress2 = CalcStress(strainValues, stressValues, curvMag2, numTablePoints);
            float stressInner1 = 0f;
            float stressInner2 = 0f;
            if (calcInner)
            {
                stressInner1 = CalcStress(strainValues, stressValues, curvMagInner1, numTablePoints);
                stressInner2 = CalcStress(strainValues, stressValues, curvMagInner2, numTablePoints);
            }

            float bending1;
            float bending2;
            float inner1;
            float inner2;
            if (stress1 > stress2)
            {
                bending1 = stress1;
                bending2 = stress2;
                inner1 = stressInner1;
                inner2 = stressInner2;
            }
            else
            {
                bending1 = stress2;
                bending2 = stress1;
                inner1 = stressInner2;
                inner2 = stressInner1;
            }

            if (calcAllValues)
            {
                allValues[0] = bending1;
                allValues[1] = bending2;
                allValues[2] = inner1;
                allValues[3] = inner2;
            }

            return bending1;
        }

        /// <summary>
        /// Piecewise-linear lookup whose search expects strains in ascending order. A strain beyond
        /// the last point extends the last segment, a strain below the first extends the first
        /// segment, and a strain AlmostEquals a table entry returns that stress directly. For
        /// example, strains {0, 0.001, 0.002} with stresses {0, 200, 300} and strain 0.0015 give
        /// index 2 and 200 + 0.0005·(100/0.001) = 250.
        /// </summary>
        private static float CalcStress(float[] strains, float[] stresses, float selectedStrain, int numPoints)
        {
            if (strains == null || stresses == null || strains.GetLength(0) != numPoints || stresses.GetLength(0) != numPoints)
                return 0.0f;

            int index = 0;
            if (selectedStrain > strains[numPoints - 1]) //extrapolate beyond the last point
            {
                index = numPoints - 1;
            }
            else if (selectedStrain < strains[0]) //extrapolate below the first point
            {
                index = 1;
            }
            else
            {
                for (int i = 0; i < numPoints; i++ )
                {
                    if (DoubleComparer.AlmostEquals(selectedStrain, strains[i]))
                    {
                        return stresses[i];
                    }
                    else if (strains[i] > selectedStrain)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return stresses[index - 1] + (selectedStrain - strains[index - 1])*((stresses[index] - stresses[index - 1])/(strains[index] - strains[index - 1]));
        }

        /// <summary>
        /// Thick-wall (Lamé) hoop stress at the inner surface from internal and external pressure;
        /// it is 0 when Do² − Di² is not positive. For example, Do = 2, Di = 1, pi = 10 and pe = 0
        /// give 10·5/3 ≈ 16.7.
        /// </summary>
        public static float HoopStress(float outerDiam, float innerDiam, float extPressure, float intPressure)
        {
            float outerDiamSqr = (float)Math.Pow(outerDiam, 2.0f);
            float innerDiamSqr = (float)Math.Pow(innerDiam, 2.0f);
            float diamDifference = outerDiamSqr - innerDiamSqr;
            float hoopStress = 0.0f;

            if (diamDifference > 0)
            {
                hoopStress = (intPressure * (innerDiamSqr + outerDiamSqr) - 2.0f * extPressure * outerDiamSqr) / diamDifference;
            }

            return hoopStress;
        }

        /// <summary>
        /// Expects the four-element array filled by the bending-stress methods and returns 0 for
        /// anything else. Positive effective tension selects elements 0 and 2, otherwise elements 1
        /// and 3. Each of two values is sqrt((bending + Te/A)² + 3·hoop²): vmInner pairs the inner
        /// bending value with the Do²/(Do² − Di²) hoop term, and vmOuter pairs the outer value with
        /// the Di² term. The larger is returned.
        /// </summary>
        public static float VonMisesStress(float outerDiam, float innerDiam, float area,
            float effectiveTension, float[] bendingStress, float extPressure, float intPressure)
        {
            if (bendingStress == null || bendingStress.GetLength(0) != 4)
                return 0.0f;

            float bendingStress1 = bendingStress[0];
            float bendingStress2 = bendingStress[1];
            float bendingStressInner1 = bendingStress[2];
            float bendingStressInner2 = bendingStress[3];

            float outerDiamSqr = (float)Math.Pow(outerDiam, 2.0f);
            float innerDiamSqr = (float)Math.Pow(innerDiam, 2.0f);
            
            float diamDifference        = outerDiamSqr - innerDiamSqr;
            float hoopStress =          diamDifference > 0 ? (intPressure - extPressure) * (outerDiamSqr / diamDifference) : 0;
            float hoopStress2 =         diamDifference > 0 ? (intPressure - extPressure) * (innerDiamSqr / diamDifference) : 0;

            float bending =             effectiveTension > 0 ? bendingStressInner1         : bendingStressInner2;
            float bending2 =            effectiveTension > 0 ? bendingStress1         : bendingStress2;

            float axialStress = AxialStress(effectiveTension, area);
            float vmInner  = (float)Math.Sqrt(Math.Pow(bending + axialStress, 2.0) + 3 * Math.Pow(hoopStress, 2.0));
            float vmOuter = (float)Math.Sqrt(Math.Pow(bending2 + axialStress, 2.0) + 3 * Math.Pow(hoopStress2, 2.0));

            return Math.Max(vmInner, vmOuter);
        }

        /// <summary>
        /// Three-stress von Mises at mid-wall, where (Do − t)/2 is the mid-wall radius, so bending
        /// stress is M times that radius over the mean of Iyy and Izz. Axial stress uses wall
        /// tension (effective tension plus pi·Ai minus pe·Ao). A near-zero area returns 0.
        /// </summary>
        public static float VonMisesStressAPI2RD(float outerDiam, float innerDiam, float area, float minThickness, float iyy, float izz, float resBendingMoment, float effectTension, float extPressure, float intPressure)
        {
            if (DoubleComparer.AlmostEquals(area, 0.0))
            {
                return 0.0f;
            }

            var avgIyIz = (iyy + izz) / 2f;
            float thickness = (outerDiam - innerDiam) / 2;
            float bendingStress = 0.0f;
            if (avgIyIz > 0)
            {
                bendingStress = resBendingMoment * (outerDiam - thickness) / (2 * avgIyIz);
            }

            var effectiveTenson = effectTension + (float)(Math.Pow(innerDiam, 2.0) * (Math.PI / 4.0) * intPressure - Math.Pow(outerDiam, 2.0) * (Math.PI / 4.0) * extPressure);

            float hoopStress = 0.0f;
            if (minThickness > 0)
            {
                // For example, pi = 10, pe = 0, Do = 0.5 and tmin = 0.025 give 10·10 − 10 = 90.
                hoopStress = (intPressure - extPressure) * (outerDiam / (2 * minThickness)) - intPressure;
            }
            

            float bi = 0.0f;
            if (outerDiam + innerDiam > 0 )
            {
                // The radial term is the negated diameter-weighted average of the two pressures.
                bi = -1.0f * (intPressure * innerDiam + extPressure * outerDiam) / (outerDiam + innerDiam);
            }

            float vm_s2 = 0.0f;
            float vm_s1 = 0.0f;
            if ( !DoubleComparer.AlmostEquals(area, 0.0) )
            {
                vm_s2 = effectiveTenson / area + bendingStress;
                vm_s1 = effectiveTenson / area - bendingStress;
            }
 
            float vm1 = 0;
            float vm2 = 0;
            // sqrt(((s1−s2)² + (s2−s3)² + (s3−s1)²)/2) over radial, hoop and axial stress, with
            // bending added (vm1) or subtracted (vm2); the larger of the two is returned.
            vm1 = (float)(1 / Math.Sqrt(2) * Math.Sqrt(Math.Pow((bi - hoopStress), 2) + Math.Pow((hoopStress-vm_s2), 2) + Math.Pow((vm_s2-bi), 2)));
            vm2 = (float)(1 / Math.Sqrt(2) * Math.Sqrt(Math.Pow((bi - hoopStress), 2) + Math.Pow((hoopStress - vm_s1), 2) + Math.Pow((vm_s1 - bi), 2)));
           
            return Math.Max(vm1, vm2);
        }

        /// <summary>
        /// This and the next two methods return sqrt(a² + b²), which is never negative; for
        /// example, 3 and 4 give 5.
        /// </summary>
        public static float ResultantCurvature(float curvY, float curvZ)
        {
            return (float)Math.Sqrt(Math.Pow(curvY, 2.0) + Math.Pow(curvZ, 2.0));
        }

        public static float ResultantShearForce(float yShear, float zShear)
        {
            return (float)Math.Sqrt(Math.Pow(yShear, 2.0) + Math.Pow(zShear, 2.0));
        }

        public static float ResultantBendingMoment(float yBM, float zBM)
        {
            return (float)Math.Sqrt(Math.Pow(yBM, 2.0) + Math.Pow(zBM, 2.0));
        }

    }
}
