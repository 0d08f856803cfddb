using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
	/// <summary>
	/// Information pertaining to the hydrodynamic coefficients for BUOY_STRUCTUREs
	/// </summary>
	public class BuoyStructureHydrodynamicsInfo : HydrodynamicInfo
	{
		/// <summary>
		/// Construct a new instance representing an axis-pair for a <see cref="BuoyStructure"/>
		/// </summary>
		/// <param name="axisOption">The axes these hydrodynamic values should be associated with</param>
		public BuoyStructureHydrodynamicsInfo(string axisOption)
		{
			// A null, empty or whitespace-only axis option falls back to "X,Y", so AxisOption is
			// never null or blank.
			_AxisOption = (string.IsNullOrWhiteSpace(axisOption))
				? "X,Y"
				: axisOption;

			// Passing nulls zeroes all nine coefficients, so an axis that is never set later reads
			// as zero rather than undefined.
			SetValuesX(null, null, null);
			SetValuesY(null, null, null);
			SetValuesZ(null, null, null);
		}

		/// <summary>
		/// The axes these hydrodynamic coefficients apply to
		/// </summary>
		public string AxisOption { get { return _AxisOption; } }

		/// <summary>
		/// The (local rotated) X-axis normal drag term for CdAd
		/// </summary>
		public float XCdAd { get { return _XCdAd; } }

		/// <summary>
		/// The (local rotated) X-axis normal added mass term for Cm*Vin
		/// </summary>
		public float XCmVin { get { return _XCmVin; } }

		/// <summary>
		/// The (local rotated) X-axis normal inertia added mass term for Ca*Vin
		/// </summary>
		public float XCaVin { get { return _XCaVin; } }

		/// <summary>
		/// The (local rotated) Y-axis normal drag term for CdAd
		/// </summary>
		public float YCdAd { get { return _YCdAd; } }

		/// <summary>
		/// The (local rotated) Y-axis normal added mass term for Cm*Vin
		/// </summary>
		public float YCmVin { get { return _YCmVin; } }

		/// <summary>
		/// The (local rotated) Y-axis normal inertia added mass term for Ca*Vin
		/// </summary>
		public float YCaVin { get { return _YCaVin; } }

		/// <summary>
		/// The (local rotated) Z-axis normal drag term for CdAd
		/// </summary>
		public float ZCdAd { get { return _ZCdAd; } }

		/// <summary>
		/// The (local rotated) Z-axis normal added mass term for Cm*Vin
		/// </summary>
		public float ZCmVin { get { return _ZCmVin; } }

		/// <summary>
		/// The (local rotated) Z-axis normal inertia added mass term for Ca*Vin
		/// </summary>
		public float ZCaVin { get { return _ZCaVin; } }

		/// <summary>
		/// Set the hydrodynamic coefficients for the X-axis in global terms.
		/// </summary>
		public void SetValuesX(float? XCdAd, float? XCmVin, float? XCaVin)
		{
			// A null argument means "not given" and stores zero; there is no way to leave an
			// earlier value unchanged through these setters.
			_XCdAd = XCdAd ?? 0;
			_XCmVin = XCmVin ?? 0;
			_XCaVin = XCaVin ?? 0;
		}

		/// <summary>
		/// Set the hydrodynamic coefficients for the Y-axis in global terms.
		/// </summary>
		public void SetValuesY(float? YCdAd, float? YCmVin, float? YCaVin)
		{
			// Same rule as X: each null coefficient becomes zero independently of the others.
			_YCdAd = YCdAd ?? 0;
			_YCmVin = YCmVin ?? 0;
			_YCaVin = YCaVin ?? 0;
		}

		/// <summary>
		/// Set the hydrodynamic coefficients for the Z-axis in global terms.
		/// </summary>
		public void SetValuesZ(float? ZCdAd, float? ZCmVin, float? ZCaVin)
		{
			// Same rule as X: each null coefficient becomes zero independently of the others.
			_ZCdAd = ZCdAd ?? 0;
			_ZCmVin = ZCmVin ?? 0;
			_ZCaVin = ZCaVin ?? 0;
		}

		/// <summary>
		/// Written only by the constructor; no setter exists, so the axis pair is fixed per
		/// instance.
		/// </summary>
		private string _AxisOption;
		private float _XCdAd, _XCmVin, _XCaVin;
		private float _YCdAd, _YCmVin, _YCaVin;
		private float _ZCdAd, _ZCmVin, _ZCaVin;
	}
}
