/*
 * Geometry of an elastic rigid-type section built from moduli, diameters and density. Any section
 * property left null is derived from the outer and inner diameters, and mass per unit length is
 * density times area.
 */
using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class RigidElasticGeometricInfo : GeometricInfo
    {
        float _E;
        float _G;
        float _Do;
        float _Di;
        float _Rho;
        float _A;
        float _I;
        float _J;
        float _Dd;
        float _Db;
        float _Dc;
        string _ECurve;
        bool _buoyancyDistributed;

        public RigidElasticGeometricInfo(float? E, string ECurve, float? G, float? Do, float? Di, float? Rho, float? A, float? I, float? J, float? Dd, float? Db, float? Dc, bool? buoyancyDistributed)
        {
            this._E = E ?? 0;
            this._ECurve = ECurve;

            this._G = G ?? 0;

            this._Do = Do ?? 0;
            this._Di = Di ?? 0;

            this._Rho = Rho ?? 0;

            if (A == null)
                this._A = (float)(Math.PI * (Math.Pow(this._Do, 2) - Math.Pow(this._Di, 2))) / 4;
            else
                this._A = (float)A;

            if (I == null)
                this._I = (float)(Math.PI * (Math.Pow(this._Do, 4) - Math.Pow(this._Di, 4))) / 64;
            else
                this._I = (float)I;

            if (J == null)
                this._J = this._I * 2;
            else
                this._J = (float)J;

            // The drag and buoyancy diameters default to the outer diameter. They are set before
            // the contact default, which takes the largest of the three.
            if (Dd == null)
                this._Dd = this._Do;
            else
                this._Dd = (float)Dd;

            if (Db == null)
                this._Db = this._Do;
            else
                this._Db = (float)Db;

            if (Dc == null)
            {
                var maxDiameter = Math.Max(this._Dd, this._Db);
                this._Dc = Math.Max(maxDiameter, this._Do);
            }
            else
                this._Dc = (float)Dc;

            // A null flag means buoyancy is not distributed.
            this._buoyancyDistributed = buoyancyDistributed ?? false;
        }

        public float YoungsModulus { get { return _E; } }
        public string YoungsModulusCurve { get { return _ECurve; } }
        public float ShearModulus { get { return _G; } }

        public override float OuterDiameter { get { return _Do; } }
        public override float InternalDiameter { get { return _Di; } }
        public override float MassDensity { get { return _Rho; } }
        public float CrossSectionalArea { get { return _A; } }
        public float SecondMomentOfArea { get { return _I; } }
        public float PolarMomentOfInertia { get { return _J; } }
        public override float DragDiameter { get { return _Dd; } }
        public override float BuoyancyDiameter { get { return _Db; } }
        public override float ContactDiameter { get { return _Dc; } }
        public bool BuoyancyDistributed { get { return _buoyancyDistributed; } }

        /// <summary>
        /// With density 7850 and the area above, this gives about 555.
        /// </summary>
        public override float MassPerUnitLength { get { return MassDensity * CrossSectionalArea; } }

    }
}
