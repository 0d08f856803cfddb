using System;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Core.Units;

namespace BRANELOR.Cyrarex.RKSolver
{
	/// <summary>
	/// Basic information related to a coating
	/// </summary>
	public class CoatingInfo
	{
		/// <summary>
		/// Type of coating, internal or external
		/// </summary>
		public enum CoatingType { Internal, External };

		/// <summary>
		/// Construct a new CoatingInfo object
		/// </summary>
		/// <param name="type">The type of coating</param>
		/// <param name="name">Name of the coating</param>
		/// <param name="thickness">Coating thickness</param>
		/// <param name="massDensity">Mass density of the coating</param>
		public CoatingInfo(
			CoatingType type,
			string name,
			float thickness,
			float massDensity
		)
		{
			// Values are stored as given; thickness and density are not range-checked here.
			Type = type;
			Name = name;
			Thickness = thickness;
			MassDensity = massDensity;
		}

		#region Public members of CoatingInfo
		/// <summary>
		/// Public mutable fields, so callers can change a coating after construction without any
		/// checks.
		/// </summary>
		public CoatingType Type;
		public string Name;
		public float Thickness;
		public float MassDensity;
		#endregion
	}
}
