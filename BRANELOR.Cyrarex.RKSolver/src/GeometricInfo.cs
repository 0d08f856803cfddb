using System;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Abstract class to represent the Geometry of an Object, be it a line or structure.
    /// </summary>
    public abstract class GeometricInfo
    {
        /// <summary>
        /// The object's outside diameter
        /// </summary>
        public abstract float OuterDiameter{get;}

        /// <summary>
        ///  The object's inside diameter
        /// </summary>
        public abstract float InternalDiameter{get;}

        public abstract float DragDiameter { get; }

        public abstract float BuoyancyDiameter { get; }

        public abstract float ContactDiameter { get; }

        public abstract float MassPerUnitLength {get;}

        public abstract float MassDensity { get; }

        /// <summary>
        /// When this is false, each Get...(percentageDistance) method ignores the distance and
        /// returns the single constant value.
        /// </summary>
        public virtual bool DistanceVaryingProps
        {
            get { return false; }
        }

        /// <summary>
        /// The effective area under a geometric/hydrodynamic influence for the avergage OD
        /// </summary>
        public float AverageCrossSectionalArea
        {
            get 
            {
                // Area = PI/4(OD^2-ID^2)
                return (float)(Math.PI / 4.0 * (Math.Pow(OuterDiameter, 2) - Math.Pow(InternalDiameter, 2)));
            }
        }

        public virtual float GetOuterDiameter(float percentageDistance)
        {
            return OuterDiameter;
        }

        public virtual float GetInternalDiameter(float percentageDistance)
        {
 	         return InternalDiameter;
        }

        public virtual float GetDragDiameter(float percentageDistance)
        {
 	         return DragDiameter;
        }

        public virtual float GetBuoyancyDiameter(float percentageDistance)
        {
 	         return BuoyancyDiameter;
        }

        public virtual float GetContactDiameter(float percentageDistance)
        {
 	         return ContactDiameter;
        }

        public virtual float GetMassPerUnitLength(float percentageDistance)
        {
            return MassPerUnitLength;
        }

        /// <summary>
        /// Root-mean-square of d1, d2 and their product; equal inputs return the same value, e.g. 2
        /// and 2 give 2.
        /// </summary>
        private float Quadratic2Linear(float d1, float d2)
        {
            return (float)Math.Sqrt((d1 * d1 + d1 * d2 + d2 * d2)/ 3.0);
        }
    }
}
