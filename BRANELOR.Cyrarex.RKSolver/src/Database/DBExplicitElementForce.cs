/*
 * Lists twelve explicit element result kinds: axial and shear forces, torque, bending moments,
 * effective tension, curvatures, axial strain and two pressures.
 */
namespace BRANELOR.Cyrarex.RKSolver.Database
{
    public enum DBExplicitElementForce
    {
        axialForce,
        yShearForce,
        zShearForce,
        torque,
        yBendingMoment,
        zBendingMoment,
        effectiveTension,
        yCurvature,
        zCurvature,
        axialStrain,
        internalPressure,
        externalPressure
    }
}
