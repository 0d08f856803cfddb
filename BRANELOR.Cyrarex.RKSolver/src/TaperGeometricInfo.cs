/*
 * Describes a pipe section whose diameters vary linearly along its length. The constructor turns
 * nullable inputs into start and end values with fallbacks, and each Get method interpolates
 * between them at a fraction of the length. The whole-section properties are the midpoint values.
 * Mass per length comes from the annular area between the outer and inner diameters times density.
 * Contact diameter is the largest of drag, buoyancy and outer diameter at each end.
 */
using System;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class TaperGeometricInfo : GeometricInfo
    {
        /// <summary>
        /// Missing moduli and density become zero, a missing end diameter copies its start, and
        /// missing buoyancy or drag diameters copy the outer diameter at the same end; Die comes
        /// after Doe in the parameter list.
        /// </summary>
        public TaperGeometricInfo(float? E, float? G, float? massDensity, float? Dis, float? Dos, float? Doe, float? Die, float? Dbs,
            float? Dbe, float? Dds, float? Dde)
        {
            youngsModulus = E ?? 0;
            shearModulus = G ?? 0;
            density = massDensity ?? 0;
            innerDiameterStart = Dis ?? 0f;
            innerDiameterEnd = Die ?? innerDiameterStart;

            outerDiameterStart = Dos ?? 0f;
            outerDiameterEnd = Doe ?? outerDiameterStart;

            buoyancyDiameterStart = Dbs ?? outerDiameterStart;
            buoyancyDiameterEnd = Dbe ?? outerDiameterEnd;

            dragDiameterStart = Dds ?? outerDiameterStart;
            dragDiameterEnd = Dde ?? outerDiameterEnd;
            // Contact diameter per end is the largest of drag, buoyancy and outer; for example Do
            // 0.3, Db 0.5 and Dd 0.4 give 0.5.
            var max1 = Math.Max(dragDiameterStart, buoyancyDiameterStart);
            max1 = Math.Max(max1, outerDiameterStart);
            var max2 = Math.Max(dragDiameterEnd, buoyancyDiameterEnd);
            max2 = Math.Max(max2, outerDiameterEnd);
            contactDiameterStart = max1;
            contactDiameterEnd = max2;
        }

        public override bool DistanceVaryingProps => true;
        public override float MassDensity => density;
        public float YoungsModulus => youngsModulus;
        public float ShearModulus => shearModulus;

        public float DoStart => outerDiameterStart;
        public float DoEnd => outerDiameterEnd;
        public float DiStart => innerDiameterStart;
        public float DiEnd => innerDiameterEnd;

        public float DdStart => dragDiameterStart;
        public float DdEnd => dragDiameterEnd;

        public float DbStart => buoyancyDiameterStart;
        public float DbEnd => buoyancyDiameterEnd;

        /// <summary>
        /// Outer and drag diameters average their two ends directly, which equals the midpoint
        /// value of the matching Get method.
        /// </summary>
        public override float OuterDiameter => (outerDiameterStart + outerDiameterEnd) / 2;

        public override float InternalDiameter => GetInternalDiameter(0.5f);

        public override float DragDiameter => (dragDiameterStart + dragDiameterEnd) / 2;

        public override float BuoyancyDiameter => GetBuoyancyDiameter(0.5f);

        public override float ContactDiameter => GetContactDiameter(0.5f);

        public override float MassPerUnitLength => GetMassPerUnitLength(0.5f);

        /// <summary>
        /// percentageDistance is used as a fraction, 0 at the start and 1 at the end; start 0.4 and
        /// end 0.2 at 0.25 gives 0.35.
        /// </summary>
        public override float GetOuterDiameter(float percentageDistance)
        {
            if (outerDiameterStart == 0 && outerDiameterEnd == 0)
                return 0;
            return outerDiameterStart + (outerDiameterEnd - outerDiameterStart) * percentageDistance;
        }

        public override float GetInternalDiameter(float percentageDistance)
        {
            if (innerDiameterStart == 0 && innerDiameterEnd == 0)
                return 0;
            return innerDiameterStart + (innerDiameterEnd - innerDiameterStart) * percentageDistance;
        }

        public override float GetBuoyancyDiameter(float percentageDistance)
        {
            if (buoyancyDiameterStart == 0 && buoyancyDiameterEnd == 0)
                return 0;
            return buoyancyDiameterStart + (buoyancyDiameterEnd - buoyancyDiameterStart) * percentageDistance;
        }

        public override float GetContactDiameter(float percentageDistance)
        {
            if (contactDiameterStart == 0 && contactDiameterEnd == 0)
                return 0;
            return contactDiameterStart + (contactDiameterEnd - contactDiameterStart) * percentageDistance;
        }

        /// <summary>
        /// Halves the interpolated diameters to radii and multiplies the annulus area by density;
        /// Do 0.2, Di 0.1 and density 1000 give π(0.01−0.0025)·1000, about 23.6. Zero density or
        /// two zero outer diameters give zero.
        /// </summary>
        public override float GetMassPerUnitLength(float percentageDistance)
        {
            if (density == 0 || (outerDiameterStart == 0 && outerDiameterEnd == 0))
                return 0;
            var outerDiameter = (outerDiameterStart + (outerDiameterEnd - outerDiameterStart) * percentageDistance) / 2;
            var innerDiameter = (innerDiameterStart + (innerDiameterEnd - innerDiameterStart) * percentageDistance) / 2;

            var outerComponentArea = (float)(Math.PI * Math.Pow(outerDiameter, 2));
            var innerComponentArea = (float)(Math.PI * Math.Pow(innerDiameter, 2));

            return (outerComponentArea - innerComponentArea) * density;
        }

        private float youngsModulus;
        private float shearModulus;

        // Mass density, start and end inner diameters, start and end outer diameters
        private float density;
        private float innerDiameterStart;
        private float innerDiameterEnd;
        private float outerDiameterStart;
        private float outerDiameterEnd;

        // Start and End buoyancy diameters
        private float buoyancyDiameterStart;
        private float buoyancyDiameterEnd;

        // Start and End drag diameters
        private float dragDiameterStart;
        private float dragDiameterEnd;

        private float contactDiameterStart;
        private float contactDiameterEnd;
    }
}
