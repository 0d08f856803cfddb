/*
 * Geometry of a plastic-hardening rigid section. It holds the same kind of values as the elastic
 * variant, with a hardening curve name in place of a stiffness curve, all in readonly fields fixed
 * at construction.
 */
using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class RigidPlasticGeometricInfo : GeometricInfo
    {
        readonly float E;
        readonly string plasticHardeningCurve;
        readonly float G;
        readonly float Do;
        readonly float Di;
        readonly float Rho;
        readonly float A;
        readonly float I;
        readonly float J;
        readonly float Dd;
        readonly float Db;
        readonly float Dc;
        readonly bool buoyancyDistributed;

        public RigidPlasticGeometricInfo(float? E, string plasticHardeningCurve, float? G, float? Do, float? Di, float? Rho, float? A, float? I,
                                         float? J, float? Dd, float? Db, float? Dc, bool? buoyancyDistributed)
        {
            this.E = E ?? 0;
            this.plasticHardeningCurve = plasticHardeningCurve;

            this.G = G ?? 0;

            this.Do = Do ?? 0;
            this.Di = Di ?? 0;

            this.Rho = Rho ?? 0;

            if (A == null)
                this.A = (float)(Math.PI * (Math.Pow(this.OuterDiameter, 2) - Math.Pow(this.InternalDiameter, 2))) / 4.0f;
            else
                this.A = (float)A;

            if (I == null)
                this.I = (float)(Math.PI * (Math.Pow(this.OuterDiameter, 4) - Math.Pow(this.InternalDiameter, 4))) / 64.0f;
            else
                this.I = (float)I;

            if (J == null)
                this.J = this.SecondMomentOfArea * 2;
            else
                this.J = (float)J;

            if (Dd == null)
                this.Dd = this.OuterDiameter;
            else
                this.Dd = (float)Dd;

            if (Db == null)
                this.Db = this.OuterDiameter;
            else
                this.Db = (float)Db;

            // The contact diameter defaults to the largest of the drag, buoyancy and outer
            // diameters; for example, Do 0.3 with Dd 0.35 and Db left null gives Db 0.3 and Dc
            // 0.35.
            if (Dc == null)
            {
                var maxDiameter = Math.Max(this.DragDiameter, this.BuoyancyDiameter);
                this.Dc = Math.Max(maxDiameter, this.OuterDiameter);
            }
            else
                this.Dc = (float)Dc;

            // A null flag means buoyancy is not distributed.
            this.buoyancyDistributed = buoyancyDistributed ?? false;
        }

        public float YoungsModulus { get { return E; } }
        public string PlasticHardeningCurve { get { return plasticHardeningCurve; } }
        public float ShearModulus { get { return G; } }

        public override float OuterDiameter { get { return Do; } }
        public override float InternalDiameter { get { return Di; } }
        public override float MassDensity { get { return Rho; } }
        public float CrossSectionalArea { get { return A; } }
        public float SecondMomentOfArea { get { return I; } }
        public float PolarMomentOfInertia { get { return J; } }
        public override float DragDiameter { get { return Dd; } }
        public override float BuoyancyDiameter { get { return Db; } }
        public override float ContactDiameter { get { return Dc; } }
        public bool BuoyancyDistributed { get { return buoyancyDistributed; } }

        /// <summary>
        /// Uses the stored or derived area, so an explicit A also overrides the diameter-based
        /// value here.
        /// </summary>
        public override float MassPerUnitLength { get { return MassDensity * CrossSectionalArea; } }

    }
}
