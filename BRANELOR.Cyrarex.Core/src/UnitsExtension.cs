using System;
using System.Collections.Generic;
using System.Linq;

using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// convenience class for validating the coherence between KeywordEntrySyntaxDimension values and DimensionType values. Used by tests, only
	/// </summary>
	public static class UnitsExtension
	{
		/// <summary>
		/// maps a KeywordEntrySyntaxDimension to a BRANELOR.Cyrarex.Units.DimensionType
		/// </summary>
		/// <param name="dimension"></param>
		/// <returns></returns>
		public static DimensionType MapDimensionType(this KeywordEntrySyntaxDimension dimension)
		{
			// Each case maps to the DimensionType of the same name. Validate only detects a case
			// that throws, not one that maps to the wrong target.
			switch (dimension)
			{
				case KeywordEntrySyntaxDimension.Length: return DimensionType.Length;
				case KeywordEntrySyntaxDimension.Time: return DimensionType.Time;
				case KeywordEntrySyntaxDimension.TimeinHours: return DimensionType.TimeinHours;
				case KeywordEntrySyntaxDimension.Angle: return DimensionType.Angle;
				case KeywordEntrySyntaxDimension.TemperatureDifferential: return DimensionType.TemperatureDifferential;
				case KeywordEntrySyntaxDimension.ThermalExpansion: return DimensionType.ThermalExpansion;
				case KeywordEntrySyntaxDimension.Area: return DimensionType.Area;
				case KeywordEntrySyntaxDimension.Volume: return DimensionType.Volume;
				case KeywordEntrySyntaxDimension.SecondMomentofArea: return DimensionType.SecondMomentofArea;
				case KeywordEntrySyntaxDimension.DragMomentofArea: return DimensionType.DragMomentofArea;
				case KeywordEntrySyntaxDimension.Mass: return DimensionType.Mass;
				case KeywordEntrySyntaxDimension.Force: return DimensionType.Force;
				case KeywordEntrySyntaxDimension.StressPressure: return DimensionType.StressPressure;
				case KeywordEntrySyntaxDimension.StressRange: return DimensionType.StressRange;
				case KeywordEntrySyntaxDimension.Moment: return DimensionType.Moment;
				case KeywordEntrySyntaxDimension.MomentRAO: return DimensionType.MomentRAO;
				case KeywordEntrySyntaxDimension.Curvature: return DimensionType.Curvature;
				case KeywordEntrySyntaxDimension.Inertia: return DimensionType.Inertia;
				case KeywordEntrySyntaxDimension.InertiaLength: return DimensionType.InertiaLength;
				case KeywordEntrySyntaxDimension.Stiffness: return DimensionType.Stiffness;
				case KeywordEntrySyntaxDimension.BendingStiffness: return DimensionType.BendingStiffness;
				case KeywordEntrySyntaxDimension.TorsionalStiffness: return DimensionType.TorsionalStiffness;
				case KeywordEntrySyntaxDimension.Twist: return DimensionType.Twist;
				case KeywordEntrySyntaxDimension.StiffnessLength: return DimensionType.StiffnessLength;
				case KeywordEntrySyntaxDimension.RollandPitchStiffness: return DimensionType.RollandPitchStiffness;
				case KeywordEntrySyntaxDimension.TranslationRotationCouplingStiffness: return DimensionType.TranslationRotationCouplingStiffness;
				case KeywordEntrySyntaxDimension.Damping: return DimensionType.Damping;
				case KeywordEntrySyntaxDimension.QuadraticDamping: return DimensionType.QuadraticDamping;
				case KeywordEntrySyntaxDimension.PitchDamping: return DimensionType.PitchDamping;
				case KeywordEntrySyntaxDimension.CoupledDamping: return DimensionType.CoupledDamping;
				case KeywordEntrySyntaxDimension.MassDensity: return DimensionType.MassDensity;
				case KeywordEntrySyntaxDimension.MassLength: return DimensionType.MassLength;
				case KeywordEntrySyntaxDimension.Acceleration: return DimensionType.Acceleration;
				case KeywordEntrySyntaxDimension.Viscosity: return DimensionType.Viscosity;
				case KeywordEntrySyntaxDimension.Frequency: return DimensionType.Frequency;
				case KeywordEntrySyntaxDimension.Velocity: return DimensionType.Velocity;
				case KeywordEntrySyntaxDimension.SpectralValue: return DimensionType.SpectralValue;
				case KeywordEntrySyntaxDimension.RaoRotational: return DimensionType.RaoRotational;
				case KeywordEntrySyntaxDimension.RaoTranslational: return DimensionType.RaoTranslational;
				case KeywordEntrySyntaxDimension.Impulse: return DimensionType.Impulse;
				case KeywordEntrySyntaxDimension.Power: return DimensionType.Power;
                case KeywordEntrySyntaxDimension.RotationalVelocity: return DimensionType.RotationalVelocity;
                case KeywordEntrySyntaxDimension.RotationalAcceleration: return DimensionType.RotationalAcceleration;
                case KeywordEntrySyntaxDimension.WeightLength: return DimensionType.WeightLength;
                case KeywordEntrySyntaxDimension.CircularFrequency: return DimensionType.CircularFrequency;


				// A member added to KeywordEntrySyntaxDimension without a case here lands in this
				// default, which Validate reports as unmapped. None always lands here too.
				default: throw new NotSupportedException();
			}
		}

		/// <summary>
		/// validate that the DimensionType enum has exactly the same name values as the KeywordEntrySyntaxDimension enum; add these message to messages; return true if it's true, false otherwise
		/// </summary>
		/// <param name="messages"></param>
		/// <returns></returns>
		public static bool Validate(List<string> messages)
		{
			// The header lines are appended before any check, so messages grows even when
			// validation passes.
			if (messages == null)
				throw new ArgumentNullException("messages");

			messages.Add(string.Empty);
			messages.Add("===============================================================================");
			messages.Add("=    -- Validating coherence DimensionType and KeywordEntrySyntaxDimension     =");
			messages.Add("===============================================================================");
			messages.Add(string.Empty);

			List<string> erros = new List<string>();

			// validate that the KeywordEntrySyntaxDimension is strict superset of DimensionType
			var dtLs = typeof(DimensionType).GetEnumValues().OfType<DimensionType>().Select(e => e.ToString()).ToList();
			// Enum names are compared as strings through ToString, so a rename on
			// either side is caught as a mismatch even when the numeric values differ.
			var keLs = typeof(KeywordEntrySyntaxDimension).GetEnumValues().OfType<KeywordEntrySyntaxDimension>().Select(e => e.ToString()).ToList();

			// 1. every enum part of DimensionType should be contained in KeywordEntrySyntaxDimension
			foreach (var item in dtLs.Except(keLs))
			{
				erros.Add(string.Format("DimensionType item '{0}' isn't defined into KeywordEntrySyntaxDimension enum..", item));
			}

			// 2. every enum not part of (K - DimensionType \ { "None" }) is an error
			foreach (var item in keLs.Except(dtLs))
			{
				// "None" exists only in KeywordEntrySyntaxDimension and has no DimensionType
				// counterpart, so it is the one allowed extra name.
				if (!item.Equals("None"))
					erros.Add(string.Format("KeywordEntrySyntaxDimension item '{0}' isn't defined into DimensionType enum.", item));
			}

			// 3, every enum of KeywordEntrySyntaxDimension should be mapped correctly
			foreach (var e in typeof(KeywordEntrySyntaxDimension).GetEnumValues().OfType<KeywordEntrySyntaxDimension>())
			{
				// None is skipped because MapDimensionType has no case for it and would throw
				// NotSupportedException.
				if (e == KeywordEntrySyntaxDimension.None)
					continue;

				// Any exception from the mapping, not only NotSupportedException, is reported as
				// an unmapped item rather than aborting the check.
				try
				{
					MapDimensionType(e);
				}
				catch (Exception)
				{
					erros.Add(string.Format("KeywordEntrySyntaxDimension enum item '{0}' isn't mapped into a DimensionType using MapDimensionType function", e.ToString()));
				}
			}

			// All three checks run to completion first, so one call reports every mismatch at once
			// instead of stopping at the first.
			if (erros.Count > 0)
			{
                messages.AddRange(erros);
                return false;
			}

			messages.Add("All KeywordEntrySyntaxDimension items are mapped into DimensionType enum items.");
			return true;
		}
	}
}
