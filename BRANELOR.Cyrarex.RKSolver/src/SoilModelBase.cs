/*
 * Base for the soil models. It holds the p-y point count NUM_PY_VALS (20) and
 * DetermineScaleFactors, which each derived GenerateCurves calls to get the length, density,
 * stiffness and stress factors used to move inputs into working units and curves back out.
 */
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;

using System;


namespace BRANELOR.Cyrarex.RKSolver
{
	public abstract class SoilModelBase
	{
		protected const int NUM_PY_VALS = 20;

		protected SoilModelBase()
		{
		}

		/// <summary>
		/// US factors apply for UnitSystem.US, or for UnifiedUS when gravity is between 9 and 10
		/// inclusive; every other case takes the else branch. Both branches assign all four
		/// outputs.
		/// </summary>
		protected static void DetermineScaleFactors(UnitSystem unitSystem, double gravity, ref double lengthFactor, ref double densityFactor, ref double stiffnessFactor, ref double stressFactor)
		{
			bool useUSFactors = unitSystem == UnitSystem.US || (unitSystem == UnitSystem.UnifiedUS && gravity >= 9.0 && gravity <= 10.0);
			// This base length factor is used in both branches: density is divided by its cube in
			// each. Outside the US branch, length equals it, stiffness is its inverse and stress
			// its inverse square.
			Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907000425), HiddenStrings.Lookup(1907000210), out double factor);
			if (useUSFactors)
			{
				Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907009779), HiddenStrings.Lookup(1907000210), out lengthFactor);
				Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907000219), HiddenStrings.Lookup(1907000200), out densityFactor);
				densityFactor /= Math.Pow(factor, 3.0);
				Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907000247), HiddenStrings.Lookup(1907000225), out stiffnessFactor);
				stiffnessFactor /= factor;
				Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907000238), HiddenStrings.Lookup(1907000279), out stressFactor);
			}
			else
			{
				lengthFactor = factor;
				Dimensions.Instance.GetConversionFactor(HiddenStrings.Lookup(1907000257), HiddenStrings.Lookup(1907000200), out densityFactor);
				densityFactor /= Math.Pow(factor, 3.0);
				stiffnessFactor = 1.0 / factor;
				stressFactor = 1.0 / Math.Pow(factor, 2.0);
			}
		}
	}
}
