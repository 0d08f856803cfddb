namespace BRANELOR.Cyrarex.RKSolver.Database
{
	/// <summary>
	/// Convenience extensions producing readable titles from enumurations
	/// </summary>
	public static class DBElementForceTitle
	{
		/// <summary>
		/// The readable title of an explicit element force element in the element force database
		/// </summary>
		/// <param name="force">force to produce a title for</param>
		/// <returns>Title of the force enumeration</returns>
		public static string GetTitle( DBExplicitElementForce force )
		{
			// Returned for any value without a case below, including values added to the
			// enumeration later.
			string sTitle = "Undefined";

			// Titles are display text only; the enumeration value is the identity in the database.
			switch ( force )
			{
				case DBExplicitElementForce.axialForce:
                    sTitle = "Axial Force";
					break;
				case DBExplicitElementForce.yShearForce:
                    sTitle = "Y Shear Force";
					break;
				case DBExplicitElementForce.zShearForce:
                    sTitle = "Z Shear Force";
					break;
				case DBExplicitElementForce.torque:
                    sTitle = "Torque";
					break;
				case DBExplicitElementForce.yBendingMoment:
                    sTitle = "Y Bending Moment";
					break;
				case DBExplicitElementForce.zBendingMoment:
                    sTitle = "Z Bending Moment";
					break;
				case DBExplicitElementForce.effectiveTension:
                    sTitle = "Effective Tension";
					break;
				case DBExplicitElementForce.yCurvature:
                    sTitle = "Y Curvature";
					break;
				case DBExplicitElementForce.zCurvature:
                    sTitle = "Z Curvature";
					break;
				case DBExplicitElementForce.axialStrain:
                    sTitle = "Axial Strain";
					break;
				case DBExplicitElementForce.internalPressure:
                    sTitle = "Internal Pressure";
					break;
				case DBExplicitElementForce.externalPressure:
                    sTitle = "External Pressure";
					break;
			}

			return sTitle;
		}

		/// <summary>
		/// The readable title of a derived element force element in the element force database
		/// </summary>
		/// <param name="force">force to produce a title for</param>
		/// <returns>Title of the force enumeration</returns>
		public static string GetTitle( DBDerivedElementForce force )
		{
			// Any derived force without a case, such as a newly added member, is titled
			// "Undefined".
			string sTitle = "Undefined";

			switch ( force )
			{
				case DBDerivedElementForce.resultantShearForce:
                    sTitle = "Resultant Shear Force";
					break;
				case DBDerivedElementForce.resultantBendingMoment:
                    sTitle = "Resultant Bending Moment";
					break;
				case DBDerivedElementForce.axialStress:
                    sTitle = "Axial Stress";
					break;
				case DBDerivedElementForce.bendingStress:
                    sTitle = "Bending Stress";
					break;
				case DBDerivedElementForce.maxVonMisesStress:
                    sTitle = "Max Von Mises Stress";
					break;
				// Kept separate from the plain Von Mises title so the two results can be told
				// apart in listings.
				case DBDerivedElementForce.maxVMStressAPI2RD:
                    sTitle = "Max Von Mises Stress API2RD";
					break;
				case DBDerivedElementForce.hoopStress:
                    sTitle = "Hoop Stress";
					break;
				case DBDerivedElementForce.resultantCurvature:
                    sTitle = "Resultant Curvature";
					break;
				case DBDerivedElementForce.bendingRadius:
                    sTitle = "Bending Radius";
					break;
				case DBDerivedElementForce.bendingStrain:
                    sTitle = "Bending Strain";
					break;
			}

			return sTitle;
		}
	}
}
