using System;
using System.Linq;
using System.ComponentModel;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Core.Units;

namespace BRANELOR.Cyrarex.RKSolver
{
	/// <summary>
	/// An object that represents the local calculations of cable profiles and geometries
	/// </summary>
	/// <remarks>
	/// Particular cable methods, such as catenaries, are extensions of this class.
	/// </remarks>
	public abstract class CableProfile
	{
		/// <summary>
		/// Any problems generated during computation of the line
		/// that would cause the instance creation to fail
		/// </summary>
		public enum ProfileProblem
		{
			/// <summary>
			/// Description texts are read as display strings through DescriptionAttribute; editing
			/// them changes what is shown for each problem.
			/// </summary>
			[Description("No problemo")]
			None,
			[Description("Line is too short")]
			TooShort,
			[Description("Solution failed")]
			SolutionFailed,
			[Description("Line end below seabed")]
			EndBelowSeabed,
			[Description("Line end must be on seabed")]
			EndMustBeOnSeabed
		};

		// things derived classes are expecting to be set
		// by the end of the constructor
		protected ProfileProblem _problem;
		/// <summary>
		/// Derived constructors must assign these fields before returning; the base constructor
		/// leaves them at their default zero, false or None values.
		/// </summary>
		protected double _totalLength;
		protected bool _haveSeabed;
		/// <summary>
		/// Stored as a tangent, whereas SlopingSeabedHeightAt takes its slope argument as an angle
		/// in radians and applies Tan itself.
		/// </summary>
		protected double _globalSeabedSlope;			// Tan(angle) of the seabed relative the global XY plane
		protected double _globalSeabedDirection;		// Angle the direction the seabed slopes to relative to global X
		protected double _totalSpan;
		protected double _totalDrop;
		protected Vector3d _cableOrigin;				// Cable line's global position at 0.0
		protected double _cablePlaneAngle;				// Local rotation of the cable solution (plane 1x solution) around g-X to get to local YZ
		protected double _localSlope;					// Local slope of seabed
		/// <summary>
		/// Measured at the local start of the solution, distance zero along the line.
		/// </summary>
		protected double _localStartHeight;				// Local starting height of the catenary (at s=0) to seabed

		/// <summary>
		/// The number of cable calculations this instance represents. Will
		/// change as methods are implemented.
		/// </summary>
		public abstract int NumCables { get; }

		/// <summary>
		/// Any problems generated during computation of the line
		/// that would cause the instance creation to fail
		/// </summary>
		public ProfileProblem Problem { get { return _problem; } }

		/// <summary>
		/// Total length of the catenary-type cable.
		/// </summary>
		public double Length { get { return _totalLength; } }

		/// <summary>
		/// Position vector for a given distance along the top edge of the line.
		/// </summary>
		/// <remarks>
		/// Derived classes will have their own specific properties of this line,
		/// if more than one rendition is supported.
		/// </remarks>
		/// <param name="Distance">Current distance along the line</param>
		/// <returns>Global position vector for distance 'Distance'</returns>
		public abstract Vector3d Position(double Distance);

		/// <summary>
		/// Initialize members of the CableProfile class
		/// </summary>
		/// <remarks>
		/// Methods deriving from this class are expected to assign these
		/// members values prior to exiting the constructor
		/// </remarks>
		protected CableProfile() { }

		/// <summary>
		/// Calculate the height of the seabed for a certain point in global space.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This function will calculate the height of a local distance away from the origin of a catenary profile
		/// within the local XY plane, which is caluclated
		/// by using the Pytheorean Theorem on the 'y' and 'z' components of 'pos', and then calculating
		/// the height of that distance to the seabed with angle seabedSlopeRad and 
		/// seabedRotationRad of the overall rotation of the seabed elevation axis relative to the x,y plane.
		/// </para>
		/// <para>
		/// It will calculate the angle relative to the plane by calculating the Atan2 function of 'y' and 'z'
		/// that correspond to the global coordinate space. It will take this global angle of the position
		/// vector and subtract the difference from seabedRotationRad.
		/// </para>
		/// </remarks>
		/// <param name="pos">The position in global space</param>
		/// <param name="seabedSlopeRad">
		/// The slope of the seabed, in radians, with which to base the height from the plane
		/// </param>
		/// <param name="seabedRotationRad">The elevation axis of the sloping seabed in radians</param>
		/// <returns>The height of the seabed at a certain point</returns>
		protected static double SlopingSeabedHeightAt( Vector3d pos, double seabedSlopeRad, double seabedRotationRad )
		{
			// Angle of the point's y-z projection measured from the slope direction; cosine of it
			// gives the share of that distance lying along the slope. Example: point at y=0, z=10,
			// rotation pi/2, slope 0.1 rad gives cos(0)*10*tan(0.1), about 1.003.
			double dAngle = Math.Atan2( pos.z, pos.y ) - seabedRotationRad;
			// Only y and z are used, so the x component of pos never affects the seabed height.
			double dDistFromPlane = Math.Sqrt( pos.y * pos.y + pos.z * pos.z );
			// Points across the slope (dAngle of plus or minus pi/2) get zero height, and points
			// on the far side get a negative height.
			return Math.Cos( dAngle ) * dDistFromPlane * Math.Tan( seabedSlopeRad );
		}

		/// <summary>
		/// Return the position relative to the cable's (0,0,0)
		/// </summary>
		/// <param name="distance">Local distance along the cable's top surface</param>
		/// <returns>Position of the line at a local distance</returns>
		protected abstract Vector2d LocalPosition( double distance );
	}
}
