/*
 * Holds the stiffness, mass, diameter and flag values of a line element. Each value is an optional
 * constructor argument that falls back to zero or false when absent. Contact diameter is the only
 * derived default, and mass density is computed on every read from the base class area formula.
 * All other members return the stored values unchanged.
 */
using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Stores the Geometric information about a line element.
    /// </summary>
    public class FlexibleGeometricInfo : GeometricInfo
    {
        private float eiyy;
        private float eizz;
        private float gj;
        private float ea;
        private string eiyyCurve;
        private string eizzCurve;
        private string gjCurve;
        private string eaCurve;
        private float m;
        private float p;
        private float od;
        private float id;
        private float dd;
        private float bd;
        private float cd;
        private bool buoyancyDistributed;
        private bool hysteresis;

        /// <summary>
        /// The parameter order differs from the field order: the inner diameter comes before the
        /// drag, buoyancy, outer and contact diameters, so positional callers must follow this
        /// signature exactly. Curve names are stored as given, including null.
        /// </summary>
        public FlexibleGeometricInfo(float? EIyy, string EIyyCurve, float? EIzz, string EIzzCurve, float? GJ, string GJCurve, float? EA, string EACurve, float? m, float? p, float? Di, float? Dd, float? Db, float? Do, float? Dc,
            bool? buoyancyDistributed, bool? hysteresis)
            : base()
        {
            this.eiyy = (EIyy.HasValue) ? EIyy.Value : 0;
            this.eiyyCurve = EIyyCurve;
            this.eizz = (EIzz.HasValue) ? EIzz.Value : 0;
            this.eizzCurve = EIzzCurve;
            this.gj = (GJ.HasValue) ? GJ.Value : 0;
            this.gjCurve = GJCurve;
            this.ea = (EA.HasValue) ? EA.Value : 0;
            this.eaCurve = EACurve;
            this.m = (m.HasValue) ? m.Value : 0;
            this.p = (p.HasValue) ? p.Value : 0;
            this.od = (Do.HasValue) ? Do.Value : 0;
            this.id = (Di.HasValue) ? Di.Value : 0;
            this.dd = (Dd.HasValue) ? Dd.Value : 0;
            this.bd = (Db.HasValue) ? Db.Value : 0;

            // This must run after dd, bd and od are set, because an absent contact diameter
            // becomes the largest of those three. For example, drag 0.3, buoyancy 0.25 and outer
            // 0.2 give 0.3.
            this.cd = (Dc.HasValue) ? (float)Dc : Math.Max(Math.Max(this.dd, this.bd), this.od);

            this.buoyancyDistributed = (buoyancyDistributed.HasValue) ? buoyancyDistributed.Value : false;
            this.hysteresis = (hysteresis.HasValue) ? hysteresis.Value : false;
        }

        public float EIyy
        {
            get { return this.eiyy; }
        }

        public float EIzz
        {
            get { return this.eizz; }
        }

        public float GJ
        {
            get { return this.gj; }
        }

        public float EA
        {
            get { return this.ea; }
        }

        public string EIyyCurve
        {
            get { return this.eiyyCurve; }
        }

        public string EIzzCurve
        {
            get { return this.eizzCurve; }
        }

        public string GJCurve
        {
            get { return this.gjCurve; }
        }

        public string EACurve
        {
            get { return this.eaCurve; }
        }

        public override float MassPerUnitLength
        {
            get { return this.m; }
        }

        public override float MassDensity
        {
            // Mass per unit length is divided by the annular area pi/4(OD²−ID²), so m 10, OD 0.2
            // and ID 0.1 give about 10/0.02356 ≈ 424. This is float division, so equal diameters
            // (both zero when omitted) give Infinity or NaN rather than an exception.
            get { return this.m / this.AverageCrossSectionalArea; }
        }

        public float PolarInertiaPerUnitLength
        {
            get { return this.p; }
        }

        public override float InternalDiameter
        {
            get { return this.id; }
        }

        public override float DragDiameter
        {
            get { return this.dd; }
        }

        public override float BuoyancyDiameter
        {
            get { return this.bd; }
        }

        public override float OuterDiameter
        {
            get { return this.od; }
        }

        public override float ContactDiameter
        {
            get { return this.cd; }
        }

        public bool BuoyancyDistributed
        {
            get { return this.buoyancyDistributed; }
        }

        public bool Hysteresis
        {
            get { return this.hysteresis; }
        }
        
    }
}
