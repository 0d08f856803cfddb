/*
 * Abstract base holding stiffness K; subclasses implement ApplyAccel, which receives the
 * StiffnessDamping and RampValue arguments.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public abstract class Spring
    {
        private double _k;

        protected Spring()
        {

        }

        public double Stiffness
        {
            get { return _k; }
            set { _k = value; }
        }

        public abstract void ApplyAccel(double StiffnessDamping, double RampValue);
    }

}
