/*
 * Enumerates the force and response quantities that can be chosen as parameters, from several
 * kinds of reactions to forces, curvatures, plastic strains and damper power.
 */
namespace BRANELOR.Cyrarex.RKSolver.Database
{
    public enum ForceParameter
    {
        /// <summary>
        /// Values run from zero in declaration order, so inserting or reordering members shifts the
        /// numbers of all later members.
        /// </summary>
        Reactions,
        AxialForce,
        LocalShearYForce,
        LocalShearZForce,
        Torque,
        LocalYBendingMoment,
        LocalZBendingMoment,
        EffectiveTension,
        LocalYCurvature,
        LocalZCurvature,
        LocalAxialStrain,
        FlatGuideReactions,
        ZGGReactions,
        PIPReactions,
        ClashingReactions,
        Temperature,
        Pressure,
        PlasticAxialStrain,
        PlasticLocalYCurvature,
        PlasticLocalZCurvature,
        LongitudinalStress,
        PlasticEquivAxialStrain,
        PlasticEquivCurvature,
        DamperPower,
    }
}
