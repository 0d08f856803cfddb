namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// The kind of geometric set a geometric-sets map writes or reads: flexible, rigid elastic,
    /// rigid plastic or mooring, each in its first or second keyword form.
    /// </summary>
    internal enum GeometricSetsType
    {
        None,
        FlexibleFirstType,
        FlexibleSecondType,
        RigidElasticFirstType,
        RigidElasticSecondType,
        RigidPlasticFirstType,
        RigidPlasticSecondType,
        MooringFirstType,
        MooringSecondType
    }
}
