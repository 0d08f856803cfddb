using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
	/// <summary>
	/// Basic hydrodynamic constants
	/// </summary>
	public class ConstantHydrodynamicInfo : HydrodynamicInfo
	{

		#region Properties
		/// <summary>Normal drag coefficient (CdAd)</summary>
		public float NormalDrag { get { return _NormalDrag; } }

		/// <summary>Tangential drag coefficient (CdtAdt)</summary>
		public float TangentialDrag { get { return _TangentialDrag; } }

		/// <summary>Normal inertia coefficient (Cm)</summary>
		public float NormalInertia { get { return _NormalInertia; } }

		/// <summary>Tangential added mass coefficient (%critical)</summary>
		public float TangentialAddedMass { get { return _TangentialAddedMass; } }

		/// <summary>Normal added mass coefficient (Ca)</summary>
		public float NormalAddedMass { get { return _NormalAddedMass; } }

		/// <summary>Drag lift coefficient</summary>
		public float DragLiftCoefficient { get { return _DragLiftCoefficient; } }

		/// <summary>Drag lift curve name</summary>
		public string DragLiftCurve { get { return _DragLiftCurve; } }
		#endregion

		/// <summary>
		/// Create an object containing basic hydrodynamic constants
		/// </summary>
		public ConstantHydrodynamicInfo()
		{
			// All nulls give drag 0, inertia 2, added mass 1, tangential added mass 0, lift 0 and
			// no curve.
			SetValues(
				null, null, null,
				null, null, null, null );
		}

		/// <summary>
		/// Settor for setting up the drag and number based coefficients
		/// </summary>
		/// <param name="NormalDrag">Normal drag coefficient</param>
		/// <param name="TangentialDrag">Tangential drag coefficient</param>
		/// <param name="NormalInertia">Normal inertia coefficient</param>
		/// <param name="TangentialAddedMass">Tangential added mass %critical</param>
		/// <param name="NormalAddedMass">Normal added mass coefficient</param>
		/// <param name="DragLiftCoefficient">Drag lift coefficient</param>
		/// <param name="DragLiftCurve">Drag lift curve name</param>
		public void SetValues(
			float? NormalDrag,
			float? TangentialDrag,
			float? NormalInertia,
			float? TangentialAddedMass,
			float? NormalAddedMass,
			float? DragLiftCoefficient,
			string DragLiftCurve )
		{
			// base values
			_NormalDrag = NormalDrag ?? 0;
			_TangentialDrag = TangentialDrag ?? 0;

			// iffy values
			_NormalInertia = NormalInertia ?? 2;
			_TangentialAddedMass = TangentialAddedMass ?? 0;
			// Derived from the final inertia value, so when both are null Ca is 2 - 1 = 1; with Cm
			// given as 1.8 and Ca null, Ca becomes 0.8. This line must stay after the inertia
			// assignment.
			_NormalAddedMass = NormalAddedMass ?? _NormalInertia - 1;

			// externally available values
			_DragLiftCoefficient = DragLiftCoefficient ?? 0;
			// The curve name keeps null as null; no default name is substituted.
			_DragLiftCurve = DragLiftCurve;
		}

		#region Fields
		private float _NormalDrag;		// CdAd
		private float _TangentialDrag;	// CdtAdt
		private float _NormalInertia;	// Cm
		private float _TangentialAddedMass;
		private float _NormalAddedMass;
		private float _DragLiftCoefficient;
		private string _DragLiftCurve;
		#endregion
	}
}
