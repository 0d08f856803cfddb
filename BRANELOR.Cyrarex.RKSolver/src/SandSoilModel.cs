using System;
using System.Collections.Generic;
using System.Linq;

using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class SandSoilModel : SoilModelBase
    {
        public SandSoilModel() : base() { }

        /// <summary>
        /// Generate soil resistance data for a sand soil model from a collection of sand
        /// data curves per depth.
        /// </summary>
        /// <param name="unitSystem">The unit system of the input data.</param>
        /// <param name="gravity">The gravity.</param>
        /// <param name="diameter">The diameter of the pile.</param>
        /// <param name="depths">An array of depths for which data are required.</param>
        /// <param name="sandDataByDepth">Collection of sand data curves per depth.</param>
        /// <param name="waterTableDepth">Water table depth (if any).</param>
        /// <param name="scourDepth">Scour depth (if any).</param>
        /// <returns><see cref="Dictionary&lt;Double, List&lt;Tuple&lt;Double, Double&gt;&gt;&gt;"/>: A collection of data sets (force vs. deflection)
        /// indexed by depth, or <see langword="null" /> when <paramref name="depths" /> or
        /// <paramref name="sandDataByDepth" /> is <see langword="null" />.</returns>
        public static Dictionary<double, List<Tuple<double, double>>> GenerateCurves(UnitSystem unitSystem,
            double gravity, double diameter, double[] depths,
            IEnumerable<FragmentedDataSet> sandDataByDepth, double? waterTableDepth, double? scourDepth)
        {
            if (depths == null || sandDataByDepth == null)
                return null;
            var res = new Dictionary<double, List<Tuple<double, double>>>();
            int l = depths.GetLength(0);

            // Undo the scaling first.
            double fs = 1.0, ls = 1.0, ds = 1.0, mds = 1.0;
            SoilModelBase.DetermineScaleFactors(unitSystem, gravity, ref fs, ref ls, ref ds, ref mds);

            double diam = diameter * fs;
            // With no water table or scour depth, 0.0 is used. The water value is passed on with a
            // separate presence flag, so 0.0 is not read as "no water table".
            double water = waterTableDepth == null ? 0.0 : (double)waterTableDepth * fs;
            double scour = scourDepth == null ? 0.0 : (double)scourDepth * fs;

            var phi = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._StaticFriction, true);
            var c = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._Cohesion, true);
            var k0 = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._StaticReactionModulus, true);
            var k = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._ReactionModulus, true);
            var gamma0 = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._StaticUnitWeight, true);
            var gamma = FragmentedDataSet.GetSpecifiedValues(sandDataByDepth,
                SandSoilModelFragments._UnitWeight, true);

            // Convert to consistent units.
            phi.Scale(fs, ls);
            c.Scale(fs, 1.0);
            k0.Scale(fs, 1.0);
            k.Scale(fs, 1.0);
            gamma0.Scale(fs, 1.0);
            gamma.Scale(fs, ls);

            // A depth at or above the scour depth gives no curve and is left out, so the result
            // can have fewer keys than depths. Keys are the unscaled depths, so duplicate depths
            // make Add throw.
            for (int i = 0; i < l; i++)
            {
                var s = GenerateCurve(depths[i] * fs, diam, scour, waterTableDepth != null,
                    water, phi, c, k0, k, gamma0, gamma);
                if (s != null)
                {
                    // Converts the curve back from the consistent units used in GenerateCurve.
                    s.Scale(1 / ds, 1 / fs);
                    res.Add(depths[i], s);
                }
            }
            return res;
        }

        /// <summary>
        /// Generate soil resistance data for a sand soil model from specific sand
        /// data curves for a given depth (z).
        /// </summary>
        /// <param name="depth">Depth below the soil surface.</param>
        /// <param name="diameter">The diameter of the pile.</param>
        /// <param name="scourDepth">Scour depth (if any).</param>
        ///<param name="waterTable">true if water table is present.</param>
        /// <param name="waterTableDepth">Water table depth (if any).</param>
        /// <param name="phiData">Static angle of internal friction data for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <param name="cData">Cohesion data for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <param name="k0Data">Static reaction modulus for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <param name="kData">Reaction modulus for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <param name="gamma0Data">Submerged static unit weight (Y0') for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <param name="gammaData">Submerged unit weight (Y') for this depth expressed as <see cref="List{Tuple{Double, Double}}"/>.</param>
        /// <returns><see cref="List{Tuple{Double, Double}}"/>: Data (Y-axis vs. X-axis) for the curve corresponding to the given depth (<paramref name="depth"/>).</returns>
        /// <exception cref="System.NullReferenceException">Thrown when any data argument is null.</exception>
        private static List<Tuple<double, double>> GenerateCurve(double depth, double diameter,
            double scourDepth, bool waterTable, double waterTableDepth, List<Tuple<double, double>> phiData,
            List<Tuple<double, double>> cData, List<Tuple<double, double>> k0Data,
            List<Tuple<double, double>> kData, List<Tuple<double, double>> gamma0Data,
            List<Tuple<double, double>> gammaData)
        {
            // Soil above the scoured level gives no resistance; the caller skips the null.
            if (depth - scourDepth <= 0.0)
                return null;
            // All variables are consistent at this point.
            var res = new List<Tuple<double, double>>();

            double phi = Interpolator.Interpolate(phiData, depth, true, true, 0.0);
            double c = Interpolator.Interpolate(cData, depth, true, true, 0.0);

            // If no data is found, use defaults.
            double k0 = k0Data.Count > 0 ?
                Interpolator.Interpolate(k0Data, depth, true, true, 0.0) :
                SandSoilModelDefaultValue(phi, 1);
            double k = kData.Count > 0 ?
                Interpolator.Interpolate(kData, depth, true, true, 0.0) :
                SandSoilModelDefaultValue(phi, 2);
            double gamma0 = gamma0Data.Count > 0 ?
                Interpolator.Interpolate(gamma0Data, depth, true, true, 0.0) :
                SandSoilModelDefaultValue(phi, 3);
            double gamma = gammaData.Count > 0 ?
                Interpolator.Interpolate(gammaData, depth, true, true, 0.0) :
                SandSoilModelDefaultValue(phi, depth, waterTable, waterTableDepth);

            // Pu is the smaller of Pd and Pm. Both grow with the embedded length (depth minus
            // scour).
            double pd = ((k0 * (depth - scourDepth)) + (k * diameter)) * phi * (depth - scourDepth);
            double pm = gamma0 * diameter * phi * (depth - scourDepth);
            double pu = System.Math.Min(pd, pm); // min of Pd and Pm
            double Alpha;
            // Alpha = max(3.0 - 0.8 z/D, 0.9): it drops linearly from 3.0 at z/D = 0 to 0.9 at
            // z/D = 2.625 and stays 0.9 below that depth, so the two branches meet.
            if (depth / diameter < 4.875)
                Alpha = System.Math.Max(3.0 - 0.8 * (depth / diameter), 0.9);
            else
                Alpha = 0.9; // for z/D >= 4.875

            // y0 = 4*Alpha*pu/(gamma*z) is where the tanh argument reaches 4 (tanh 4 ≈ 0.999), so
            // the curve ends close to Alpha*pu. Zero gamma or depth divides by zero.
            double y0 = (4.0 * Alpha * pu) / (gamma * depth);
            double fLast = 0.0, yLast = 0.0;
            int n = NUM_PY_VALS;
            for (int i = 0; i < n; i++)
            {
                // The normalized hTan curve.
                double y = y0 * System.Math.Pow((double)i / (double)(n - 1), 2);
                double h = Alpha * pu * System.Math.Tanh((gamma * depth * y) / (Alpha * pu));
                fLast = h;
                yLast = y;
                res.Add(new Tuple<double, double>(h, y));
            }
            // Adds a flat point at 1.1 times the last deflection so that lookups just past y0 stay
            // on the plateau.
            res.Add(new Tuple<double, double>(fLast, yLast * 1.1)); // extend the last point
            return res;
        }

        /// <summary>
        /// Kinds outside 1 to 3 return 1.0. The three tables match Phi entry for entry.
        /// </summary>
        private static double SandSoilModelDefaultValue(double defineInTermsOf, int kind)
        {
            // Given Phi.
            double[] Phi = { 20.0, 22.5, 25.0, 27.5, 30.0, 32.5, 35.0, 38.12, 39.75 };

            // Default Values.
            double[] B_Phi = { 0.7, 0.9, 1.2, 1.5, 1.9, 2.4, 3.0, 4.0, 4.6 };

            double[] B_C = { 1.6, 1.75, 2.0, 2.35, 2.65, 3.0, 3.5, 4.0, 4.3 };

            double[] B_K = { 8.0, 10, 14, 20.5, 28, 38, 54, 80, 100 };

            double Value;
            switch (kind)
            {
                case 1:
                    Value = Interpolator.Interpolate(Phi, B_Phi, defineInTermsOf, true, true, 0.0);
                    break;
                case 2:
                    Value = Interpolator.Interpolate(Phi, B_C, defineInTermsOf, true, true, 0.0);
                    break;
                case 3:
                    Value = Interpolator.Interpolate(Phi, B_K, defineInTermsOf, true, true, 0.0);
                    break;
                default:
                    Value = 1.0;
                    break;
            }
            return Value;
        }

        /// <summary>
        /// The second argument is the depth. The submerged table is used only when a water table
        /// exists and the depth lies below it.
        /// </summary>
        private static double SandSoilModelDefaultValue(double defineInTermsOf, double water,
            bool waterTable, double waterTableDepth)
        {
            double[] Sand_ID = { 0, 14, 20, 26, 40, 50, 60, 70, 80, 83.5 };

            double[] B_K_SUB = { 8.0, 8.0, 14, 20, 40, 60, 84, 107, 140, 155 };
            double[] B_K_UN = { 8.0, 8.0, 14, 25, 60, 95, 135, 185, 250, 277 };

            double Dr = SandID(defineInTermsOf);
            double Value;

            if ((waterTable == true) && (water > waterTableDepth))
                Value = Interpolator.Interpolate(Sand_ID, B_K_SUB, Dr, true, true, 0.0);
            else
                Value = Interpolator.Interpolate(Sand_ID, B_K_UN, Dr, true, true, 0.0);

            return Value;
        }

        /// <summary>
        /// Two straight lines of phi. The left branch equals 34.17 at 30, and the right branch
        /// gives 37.09 there, so there is a small jump.
        /// </summary>
        private static double SandID(double phi)
        {
            double Dr;
            if (phi <= 30.0)
                Dr = 17.5 * phi - 490.83;
            else
                Dr = 4.39 * phi - 94.61;

            return Dr;
        }
    }
}
