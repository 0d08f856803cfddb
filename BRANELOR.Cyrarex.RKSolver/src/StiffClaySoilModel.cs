/*
 * Builds stiff-clay p-y curves per requested depth as (resistance, displacement) lists keyed by
 * the caller's unscaled depth. GenerateCurves uses the shared DetermineScaleFactors to scale the
 * diameter, the scour depth and four depth tables into working units. It then calls CreateCurve
 * for each depth and scales each curve back by 1/stiffnessFactor on resistance and 1/lengthFactor
 * on displacement. CreateCurve draws either a static four-segment curve or a cyclic three-segment
 * curve. Both start with a straight line of slope J·z and are sampled at NUM_PY_VALS quadratically
 * spaced displacements, followed by a flat closing point.
 */
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;
using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// The standard soil model to use for Stiff clay based soil types
    /// </summary>
    public class StiffClaySoilModel : SoilModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StiffClaySoilModel"/> class.
        /// This is the default which can be used for standard calculations. 
        /// </summary>
        public StiffClaySoilModel()
        {
        }

        #region static methods
        /// <summary>
        /// Generates the associated py curves depending on supplied inputs for Stiff Clay Soil
        /// </summary>
        /// <param name="unitSystem">The unit system.</param>
        /// <param name="gravity">The acceleration due to gravity.</param>
        /// <param name="diameter">The diameter.</param>
        /// <param name="depths">The array of computed y-depths, used to identify which of the Py Curves to generate.</param>
        /// <param name="stiffClayDataByDepth">The stiff clay data by depth.</param>
        /// <param name="scourDepth">The (optional) scour depth</param>
        /// <param name="Ks">The (optional) initial slope of the curve per unit depth.</param>
        /// <param name="staticLoading">if set to <c>true</c> [static loading].</param>
        /// <returns></returns>
        public static Dictionary<double, List<Tuple<double, double>>> GenerateCurves(Units.UnitSystem unitSystem, double gravity, double diameter, double[] depths, IEnumerable<FragmentedDataSet> stiffClayDataByDepth, double? scourDepth, double? Ks, bool staticLoading)
        {
            // Null inputs return null. Sections at or above scour get no entry, and duplicate
            // depths below scour make Dictionary.Add throw.
            if (depths == null || stiffClayDataByDepth == null )
            {
                return null;
            }

            var returnPYCurves = new Dictionary<double, List<Tuple<double, double>>>();
            
            int numDepths = depths.GetLength(0);

            double lengthFactor = 1.0;
            double densityFactor = 1.0;
            double stiffnessFactor = 1.0;
            double stressFactor = 1.0;
            DetermineScaleFactors(unitSystem, gravity, ref lengthFactor, ref densityFactor, ref stiffnessFactor, ref stressFactor);

            var scaledDiameter = diameter * lengthFactor;
            var scaledScourDepth = !scourDepth.HasValue ? 0.0 : scourDepth.Value * lengthFactor;

            // The "EvaluationDepths" column supplies the strength values, scaled by stressFactor.
            // Every table has its depth scaled by lengthFactor and is sorted, which the
            // assumeSorted interpolation relies on; the secant-modulus and strain columns are
            // scaled on depth only.
            var yStrengthValues = FragmentedDataSet.GetSpecifiedValues(stiffClayDataByDepth, "EvaluationDepths", true);
            var yDensityValues = FragmentedDataSet.GetSpecifiedValues(stiffClayDataByDepth, "Density", true);
            var yEsValues = FragmentedDataSet.GetSpecifiedValues(stiffClayDataByDepth, "SelectedInitialSecantModulus", true);
            var yInitComputedStrainValues = FragmentedDataSet.GetSpecifiedValues(stiffClayDataByDepth, "SelectedInitialComputedStrain", true);
            yStrengthValues.Scale(lengthFactor, stressFactor );
            yDensityValues.Scale(lengthFactor, densityFactor);
            yEsValues.Scale(lengthFactor, 1.0);
            yInitComputedStrainValues.Scale(lengthFactor,1.0);

            for (int i = 0; i < numDepths; ++i)
            {
                var curvePy = CreateCurve(depths[i] * lengthFactor, scaledDiameter, scaledScourDepth, 
                    yStrengthValues, yDensityValues, yEsValues, yInitComputedStrainValues,  Ks, staticLoading);
                if (curvePy != null)
                {
                    curvePy.Scale(1.0 / stiffnessFactor, 1.0 / lengthFactor);
                    returnPYCurves.Add(depths[i], curvePy);
                }
            }

            return returnPYCurves;
        }

        #endregion

        #region Public properties

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the py curve for the input depth.
        /// </summary>
        /// <param name="sectionDepth">The section depth.</param>
        /// <param name="D">The diameter.</param>
        /// <param name="scourDepth">The scour depth.</param>
        /// <param name="yStrengthValues">The strength values by depth.</param>
        /// <param name="yDensityValues">The density values.</param>
        /// <param name="yEsValues">The Es values.</param>
        /// <param name="yInitComputedStrainValues">The initial computed strain values.</param>
        /// <param name="Ks">The ks value.</param>
        /// <param name="staticLoading">if set to <c>true</c> [static loading].</param>
        /// <returns></returns>
        private static List<Tuple<double, double>> CreateCurve(double sectionDepth, double D,
            double scourDepth, List<Tuple<double, double>> yStrengthValues, List<Tuple<double, double>> yDensityValues, List<Tuple<double, double>> yEsValues,
            List<Tuple<double, double>> yInitComputedStrainValues, double? Ks, bool staticLoading)
        {
            if (sectionDepth - scourDepth <= 0.0)
            {
                return null;
            }
            var curvePy = new List<Tuple<double, double>>();

            // A single average over the whole strength table drives the shallow formula and the
            // default strain and modulus, while the deep formula uses the strength interpolated at
            // this depth.
            double averageStrength = TupleDoubleListExtender.GetAreaBasedAverage(yStrengthValues);
            var density = Interpolator.Interpolate(yDensityValues, sectionDepth, assumeSorted: true);
            var strength = Interpolator.Interpolate(yStrengthValues, sectionDepth, assumeSorted: true);

            // z is the depth below scour. The ultimate resistance is the smaller of the shallow
            // form and the deep form 11·c·D, so the shallow form governs near the surface.
            double shallowResistance = 2.0 * averageStrength * D + density * (sectionDepth - scourDepth) * D + 2.83 * averageStrength * (sectionDepth - scourDepth);
            double deepResistance = 11.0 * strength * D;
            double ultimateResistance = Math.Min(shallowResistance, deepResistance);

            double factorA;
            // When the secant-modulus column has data, its interpolated value replaces the table
            // factor A. The table ratio uses the section depth itself, not the depth below scour.
            if (yEsValues.Count > 0)
            {
                factorA = Interpolator.Interpolate(yEsValues, sectionDepth, assumeSorted: true);
            }
            else
            {
                factorA = GetStaticFactor(sectionDepth / D);
            }

            double strain;
            if (yInitComputedStrainValues.Count > 0)
            {
                strain = Interpolator.Interpolate(yInitComputedStrainValues, sectionDepth, assumeSorted: true);
            }
            else
            {
                strain = GetStrainFactor(averageStrength);
            }

            // A supplied Ks is used directly as the initial modulus; otherwise GetInitialModulus
            // picks it from the average strength.
            double J = Ks.HasValue ? (double)Ks : GetInitialModulus(averageStrength);
            double y50 = strain * D;
            // Displacement where the initial line J·z·y meets the parabola 0.5·pu·sqrt(y/y50);
            // solving gives y = (0.5·pu/(J·z))²/y50. Below this point the line governs.
            double intersection = Math.Pow(0.5 * ultimateResistance / (J * (sectionDepth - scourDepth)), 2.0) / y50;

            double lastResistance = 0.0;
            double z50 = 0.0;

            if (staticLoading)
            {
                // The static curve runs to 18·A·y50. It follows the parabola up to A·y50, then the
                // parabola minus 0.055·pu·((y − A·y50)/(A·y50))^1.25 up to 6·A·y50, then a
                // straight decline of 0.0625·pu per y50.
                double topOfCurve = 18.0 * factorA * y50;
                // Equals the softened parabola at 6·A·y50, which keeps the curve continuous:
                // 0.5·sqrt(6) ≈ 1.2247 and 0.055·5^1.25 ≈ 0.41122.
                double residualResistance = 1.2247 * ultimateResistance * Math.Pow(factorA, 0.5) - 0.41122 * ultimateResistance;

                for (int j = 0; j < NUM_PY_VALS; ++j)
                {
                    double displacement = topOfCurve * Math.Pow((double)j / (NUM_PY_VALS - 1), 2.0);
                    double resistance;
                    if (displacement <= intersection)
                    {
                        resistance = J * (sectionDepth - scourDepth) * displacement;
                    }
                    else if (displacement <= factorA * y50)
                    {
                        resistance = 0.5 * ultimateResistance * Math.Pow(displacement / y50, 0.5);
                    }
                    else if (displacement <= 6.0 * factorA * y50)
                    {
                        resistance = 0.5 * ultimateResistance * Math.Pow(displacement / y50, 0.5) - 0.055 * ultimateResistance * Math.Pow((displacement - factorA * y50) / (factorA * y50), 1.25);
                    }
                    else
                    {
                        resistance = residualResistance - 0.0625 * ultimateResistance * ((displacement - 6.0 * factorA * y50) / y50);
                    }
                    curvePy.Add(new Tuple<double, double>(resistance, displacement));
                    lastResistance = resistance;
                    z50 = displacement;
                }
            }
            else
            {
                // The cyclic curve runs to 1.8·yp with yp = 4.1·A·y50. When the secant-modulus
                // column has data it also supplies the cyclic factor; otherwise GetCyclicFactor
                // looks the factor up by depth ratio.
                double yp = 4.1 * factorA * y50;
                double cyclicFactor;
                if (yEsValues.Count > 0)
                {
                    cyclicFactor = Interpolator.Interpolate(yEsValues, sectionDepth, assumeSorted: true);
                }
                else
                {
                    cyclicFactor = GetCyclicFactor(sectionDepth / D);
                }
                double topOfCurve = 1.8 * yp;

                for (int j = 0; j < NUM_PY_VALS; ++j)
                {
                    double displacement = topOfCurve * Math.Pow((double)j / (NUM_PY_VALS - 1), 2.0);
                    double resistance;
                    if (displacement <= intersection)
                    {
                        resistance = J * (sectionDepth - scourDepth) * displacement;
                    }
                    else if (displacement <= 0.6 * yp)
                    {
                        // Peaks at pu·cyclicFactor at 0.45·yp. At 0.6·yp the bracket is 1 −
                        // (1/3)^2.5 ≈ 0.936, matching the start of the straight decline that
                        // follows.
                        resistance = ultimateResistance * cyclicFactor * (1.0 - Math.Pow(Math.Abs((displacement - 0.45 * yp) / (0.45 * yp)), 2.5));
                    }
                    else
                    {
                        resistance = 0.936 * ultimateResistance * cyclicFactor - 0.085 * ultimateResistance / y50 * (displacement - 0.6 * yp);
                    }
                    curvePy.Add(new Tuple<double, double>(resistance, displacement));
                    lastResistance = resistance;
                    z50 = displacement;
                }
            }

            // The closing point repeats the last resistance at 1.1 times the last displacement,
            // extending the curve flat.
            curvePy.Add(new Tuple<double, double>(lastResistance, z50 * 1.1));

            return curvePy;
        }

        /// <summary>
        /// Looks up factor A by depth-to-diameter ratio in a fixed table that rises from 0.2 at the
        /// surface to 0.6 and stays at 0.6 from ratio 4.0 to 12.0.
        /// </summary>
        private static double GetStaticFactor(double depthRatio)
        {
            double[] depthRatios = new double[] { 0.0, 0.2, 0.4, 0.6, 0.8, 1.0, 1.4, 1.8, 2.2, 2.8, 4.0, 12.0 };
            double[] factors = new double[] { 0.2, 0.26, 0.32, 0.38, 0.42, 0.46, 0.5, 0.54, 0.56, 0.58, 0.6, 0.6 };
            return Interpolator.Interpolate(depthRatios, factors, depthRatio, true, true, 0.0);
        }

        /// <summary>
        /// Looks up the cyclic factor in a table that rises from 0.2 to 0.3 and stays at 0.3 from
        /// ratio 1.71 onward.
        /// </summary>
        private static double GetCyclicFactor(double depthRatio)
        {
            double[] depthRatios = new double[] { 0.0, 0.14, 0.29, 0.3, 0.43, 0.57, 0.71, 0.86, 1.0, 1.14, 1.29, 1.43, 1.57, 1.71, 1.86, 2.0, 4.0, 12.0 };
            double[] factors = new double[] { 0.2, 0.23, 0.245, 0.25, 0.257, 0.265, 0.277, 0.282, 0.288, 0.292, 0.294, 0.297, 0.299, 0.3, 0.3, 0.3, 0.3, 0.3 };
            return Interpolator.Interpolate(depthRatios, factors, depthRatio, true, true, 0.0);
        }

        /// <summary>
        /// Bands averageStrength·0.072: below 1 gives 0.007, below 2 gives 0.005, and anything else
        /// gives 0.004. For example, an average strength of 20 gives 1.44 and therefore 0.005.
        /// </summary>
        private static double GetStrainFactor(double averageStrength)
        {
            double scaledStrength = averageStrength * 0.072;
            if (scaledStrength < 1.0)
            {
                return 0.007;
            }
            if (scaledStrength < 2.0)
            {
                return 0.005;
            }
            return 0.004;
        }

        /// <summary>
        /// Uses the same bands as GetStrainFactor to give 500, 1000 or 2000; an average strength of
        /// 20 gives 1000.
        /// </summary>
        private static double GetInitialModulus(double averageStrength)
        {
            double scaledStrength = averageStrength * 0.072;
            if (scaledStrength < 1.0)
            {
                return 500.0;
            }
            if (scaledStrength < 2.0)
            {
                return 1000.0;
            }
            return 2000.0;
        }

        #endregion
    }
}
