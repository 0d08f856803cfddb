/*
 * Geometry of a mooring line built from axial stiffness, mass per unit length and three diameters;
 * any missing number becomes 0, and the internal diameter is always 0.
 */
using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class MooringGeometricInfo : GeometricInfo
    {
        float _EA;
        float _m;
        float _Do;
        float _Dd;
        float _Db;
        float _Dc;
        string _EACurve;

        /// <summary>
        /// The contact diameter is the largest of the drag, buoyancy and outer diameters; for
        /// example, Do 0.10, Dd 0.12 and Db 0.08 give 0.12.
        /// </summary>
        public MooringGeometricInfo(float? EA, string EACurve, float? m, float? Do, float? Dd, float? Db)
        {
            this._EA = EA ?? 0;
            this._EACurve = EACurve;
            this._m = m ?? 0;
            this._Do = Do ?? 0;
            this._Dd = Dd ?? 0;
            this._Db = Db ?? 0;

            var maxDiameter = Math.Max(this._Dd, this._Db);
            _Dc = Math.Max(maxDiameter, this._Do);
        }

        public float EA { get { return _EA; } }
        public string EACurve { get { return _EACurve; } }

        public override float MassPerUnitLength
        { get { return _m; } }
        /// <summary>
        /// Density is mass per unit length divided by the base class's AverageCrossSectionalArea.
        /// </summary>
        public override float MassDensity
        { get { return _m / AverageCrossSectionalArea; } }
        public override float InternalDiameter
        { get { return 0; } }
        public override float OuterDiameter
        { get { return _Do; } }
        public override float DragDiameter
        { get { return _Dd; } }
        public override float BuoyancyDiameter
        { get { return _Db; } }
        public override float ContactDiameter
        { get { return _Dc; } }
    }
}
