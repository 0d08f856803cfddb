/*
 * Lists ten derived element result kinds, from resultant shear force and bending moment through
 * stresses to bending radius and strain.
 */
namespace BRANELOR.Cyrarex.RKSolver.Database
{
    public enum DBDerivedElementForce
    {
        resultantShearForce,
        resultantBendingMoment,
        axialStress,
        bendingStress,
        maxVonMisesStress,
        maxVMStressAPI2RD,
        hoopStress,
        resultantCurvature,
        bendingRadius,
        bendingStrain
    }
}
