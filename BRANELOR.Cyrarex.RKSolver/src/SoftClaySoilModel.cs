/*
 * Builds resistance–displacement curves at requested depths from soil data sampled by depth.
 * GenerateCurves converts inputs with unit scale factors and pulls three depth profiles from the
 * data sets. It then uses GetMax once to find the depth where the shallow resistance formula
 * reaches 9 * strength * D. Finally it calls CreateCurve for each depth and converts each curve
 * back to the caller's units.
 */
using BRANELOR.Cyrarex.Util;
using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
	public class SoftClaySoilModel : SoilModelBase
	{
		public SoftClaySoilModel()
		{
		}

		public static Dictionary<double, List<Tuple<double, double>>> GenerateCurves(Units.UnitSystem unitSystem, double gravity, double diameter, double[] depths, IEnumerable<FragmentedDataSet> softClayDataByDepth, double J, double? scourDepth, bool staticLoading)
		{
			// Returns null rather than an empty dictionary when either input is missing.
			if (depths == null || softClayDataByDepth == null)
			{
				return null;
			}
			Dictionary<double, List<Tuple<double, double>>> returnPYCurves = new Dictionary<double, List<Tuple<double, double>>>();
			int numDepths = depths.GetLength(0);
			double lengthFactor = 1.0;
			double densityFactor = 1.0;
			double stiffnessFactor = 1.0;
			double stressFactor = 1.0;
			// The factors start at 1.0 and are overwritten for the given unit system and gravity;
			// every computation below runs in the scaled units.
			SoftClaySoilModel.DetermineScaleFactors(unitSystem, gravity, ref lengthFactor, ref densityFactor, ref stiffnessFactor, ref stressFactor);
			double scaledDiameter = diameter * lengthFactor;
			// A missing scour depth counts as zero, so curves start at the surface.
			double scaledScourDepth = (!scourDepth.HasValue) ? 0.0 : ((double)scourDepth * lengthFactor);
			List<Tuple<double, double>> yNCValues = FragmentedDataSet.GetSpecifiedValues(softClayDataByDepth, HiddenStrings.Lookup(1907000440), sort: true);
			List<Tuple<double, double>> yDensityValues = FragmentedDataSet.GetSpecifiedValues(softClayDataByDepth, HiddenStrings.Lookup(1907003105), sort: true);
			List<Tuple<double, double>> yInitComputedStrainValues = FragmentedDataSet.GetSpecifiedValues(softClayDataByDepth, HiddenStrings.Lookup(1907000416), sort: true);
			TupleDoubleListExtender.Scale(yNCValues, lengthFactor, stressFactor);
			TupleDoubleListExtender.Scale(yDensityValues, lengthFactor, densityFactor);
			TupleDoubleListExtender.Scale(yInitComputedStrainValues, lengthFactor, 1.0);
			// Computed once for all depths, since it depends only on the profiles, D and J.
			double y50Max = GetMax(yNCValues, yDensityValues, scaledDiameter, J);
			for (int i = 0; i < numDepths; i++)
			{
				List<Tuple<double, double>> curvePy = CreateCurve(depths[i] * lengthFactor, scaledDiameter, scaledScourDepth, yNCValues, yDensityValues, yInitComputedStrainValues, J, y50Max, staticLoading);
				if (curvePy != null)
				{
					// Undoes the scaling on each curve: resistance entries by stiffnessFactor,
					// displacement entries by lengthFactor.
					TupleDoubleListExtender.Scale(curvePy, 1.0 / stiffnessFactor, 1.0 / lengthFactor);
					// Keyed by the caller's unscaled depth; a repeated depth makes Dictionary.Add
					// throw, and depths at or above the scour line are simply absent.
					returnPYCurves.Add(depths[i], curvePy);
				}
			}
			return returnPYCurves;
		}

		private static List<Tuple<double, double>> CreateCurve(double sectionDepth, double D, double scourDepth, List<Tuple<double, double>> yNCValues, List<Tuple<double, double>> yDensityValues, List<Tuple<double, double>> yInitComputedStrainValues, double J, double y50Max, bool staticLoading)
		{
			// A depth at or above the scour line yields no curve.
			if (sectionDepth - scourDepth <= 0.0)
			{
				return null;
			}
			List<Tuple<double, double>> curvePy = new List<Tuple<double, double>>();
			double strength = Interpolator.Interpolate(yNCValues, sectionDepth, assumeSorted: true);
			double density = Interpolator.Interpolate(yDensityValues, sectionDepth, assumeSorted: true);
			double strain = 0.0;
			if (yInitComputedStrainValues.Count > 0)
			{
				strain = Interpolator.Interpolate(yInitComputedStrainValues, sectionDepth, assumeSorted: true);
			}
			else
			{
				// Default strain used when no strain data was supplied.
				strain = 0.01;
			}
			// Example: strain 0.01 and D 2 give y50 0.05, so the sampled curve spans displacements
			// 0 to 0.4.
			double y50 = 2.5 * strain * D;
			double ultimateResistance = 0.0;
			// Shallow formula above y50Max, the flat 9 * strength * D below it; the two agree at
			// y50Max, so the switch has no jump.
			if (sectionDepth - scourDepth < y50Max)
			{
				ultimateResistance = 3.0 * strength * D + density * (sectionDepth - scourDepth) * D + J * strength * (sectionDepth - scourDepth);
			}
			else
			{
				ultimateResistance = 9.0 * strength * D;
			}
			double lastResistance = 0.0;
			double lastDisplacement = 0.0;
			if (!staticLoading)
			{
				double maxDisplacement = 8.0 * y50;
				double limitDisplacement = 3.0 * y50;
				double limitResistance = 0.72 * ultimateResistance;
				// Cyclic curve keeps only points below both caps, then adds the cap point and a tail
				// at 15 * y50: degraded to 0.72 * 0.72 of ultimate above the switch depth, held at the
				// cap below it.
				for (int i = 0; i < NUM_PY_VALS; i++)
				{
					// Squared spacing packs points near zero, where the cube-root curve is
					// steepest.
					double displacement = maxDisplacement * Math.Pow(i / 19.0, 2.0);
					// At displacement y50 this gives half the ultimate resistance, and at 8 * y50
					// exactly the ultimate (0.5 * 2).
					double resistance = 0.5 * ultimateResistance * Math.Pow(displacement / y50, 0.333333);
					// The 0.72 cap is reached near 2.99 * y50 (1.44 cubed), so both caps cut off
					// points at almost the same place.
					if (resistance < limitResistance && displacement < limitDisplacement)
					{
						curvePy.Add(new Tuple<double, double>(resistance, displacement));
					}
				}
				curvePy.Add(new Tuple<double, double>(limitResistance, limitDisplacement));
				lastResistance = sectionDepth - scourDepth < y50Max ? 0.72 * limitResistance : limitResistance;
				lastDisplacement = 15.0 * y50;
				curvePy.Add(new Tuple<double, double>(lastResistance, lastDisplacement));
			}
			else
			{
				double maxDisplacement = 8.0 * y50;
				for (int i = 0; i < NUM_PY_VALS; i++)
				{
					double displacement = maxDisplacement * Math.Pow(i / 19.0, 2.0);
					double resistance = 0.5 * ultimateResistance * Math.Pow(displacement / y50, 0.333333);
					curvePy.Add(new Tuple<double, double>(resistance, displacement));
					lastResistance = resistance;
					lastDisplacement = displacement;
				}
			}
			// Repeats the last resistance 10% further in displacement, so every curve ends flat.
			curvePy.Add(new Tuple<double, double>(lastResistance, lastDisplacement * 1.1));
			return curvePy;
		}

		/// <summary>
		/// Marches down from depth 0 in steps of 1000 until the sign of 9 * strength * D minus the
		/// shallow resistance flips. It then steps back and halves the step, up to 20 times. If no
		/// flip occurs within 10000 iterations it returns 0, which sends every depth to the deep
		/// formula.
		/// </summary>
		private static double GetMax(List<Tuple<double, double>> yNC, List<Tuple<double, double>> yDensity, double D, double J)
		{
			double depth = 0.0;
			double step = 1000.0;
			double remainingHalvings = 20.0;
			int iteration = 0;
			bool previousSign = true;
			bool isFirst = true;
			for (iteration = 0; iteration < 10000; iteration++)
			{
				double strength = Interpolator.Interpolate(yNC, depth, assumeSorted: true);
				double density = Interpolator.Interpolate(yDensity, depth, assumeSorted: true);
				double shallowResistance = 3.0 * strength * D + density * depth * D + J * strength * depth;
				bool sign = 9.0 * strength * D - shallowResistance < 0.0;
				if (isFirst)
				{
					previousSign = sign;
					isFirst = false;
					depth += step;
				}
				else if (previousSign != sign)
				{
					if (remainingHalvings <= 0.0)
					{
						// After 20 halvings the step is about 0.00095, and the midpoint of the
						// last bracket is returned.
						return depth - 0.5 * step;
					}
					depth -= step;
					step *= 0.5;
					remainingHalvings -= 1.0;
				}
				else
				{
					previousSign = sign;
					depth += step;
				}
			}
			return 0.0;
		}
	}
}
