/*
 * Holds optional overrides for a pipe section's diameters, area, second moments and minimum
 * thickness. It resolves them against a GeometricInfo, deriving any value not overridden from the
 * resolved diameters.
 */
using System;

namespace BRANELOR.Cyrarex.RKSolver
{
	public class StressPropertyInfo
	{
		private float? _outerDiameter;
		private float? _innerDiameter;
		private float? _area;
		private float? _iyy;
		private float? _izz;
		private float? _minThickness;

		public StressPropertyInfo(float? Do, float? Di, float? A, float? Iyy, float? Izz, float? Tmin)
		{
			_outerDiameter = Do;
			_innerDiameter = Di;
			_area = A;
			_iyy = Iyy;
			_izz = Izz;
			_minThickness = Tmin;
		}

		/// <summary>
		/// Returns false with every output 0 when gi is null. Derived values use the already
		/// resolved diameters, so an overridden Do feeds into area and Iyy, and Izz defaults to
		/// Iyy. For example, Do = 0.5 and Di = 0.4 give A = π·0.09/4 ≈ 0.0707 and Tmin = 0.05.
		/// </summary>
		public bool RetrieveStressValues(GeometricInfo gi, out float Do, out float Di, out float A, out float Iyy, out float Izz, out float Tmin)
		{
			Do = Di = A = Iyy = Izz = Tmin = 0f;
			if (gi == null)
			{
				return false;
			}
			Do = _outerDiameter.HasValue ? _outerDiameter.Value : gi.OuterDiameter;
			Di = _innerDiameter.HasValue ? _innerDiameter.Value : gi.InternalDiameter;
			A = _area.HasValue ? _area.Value : (float)(Math.PI * (Math.Pow(Do, 2.0) - Math.Pow(Di, 2.0)) / 4.0);
			Iyy = _iyy.HasValue ? _iyy.Value : (float)(Math.PI * (Math.Pow(Do, 4.0) - Math.Pow(Di, 4.0)) / 64.0);
			Izz = _izz.HasValue ? _izz.Value : Iyy;
			Tmin = _minThickness.HasValue ? _minThickness.Value : (Do - Di) / 2f;
			return true;
		}

		/// <summary>
		/// Returns the stored overrides unchanged, null where none was given, with nothing derived.
		/// </summary>
		public void RetrieveNullableStressValues(out float? Do, out float? Di, out float? A, out float? Iyy, out float? Izz, out float? Tmin)
		{
			Do = _outerDiameter;
			Di = _innerDiameter;
			A = _area;
			Iyy = _iyy;
			Izz = _izz;
			Tmin = _minThickness;
		}
	}
}
