/*
 * Spring attached to a single Node through Mass; ApplyAccel throws NotImplementedException on
 * every call, so no acceleration is applied.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class RotationalSpring : Spring
    {
        private Node _mass;

        public RotationalSpring()
        {

        }

        public Node Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        public override void ApplyAccel(double StiffnessDamping, double RampValue)
        {
            throw new System.NotImplementedException();
        }

    }
}
