/*
 * Spring between two nodes that adds equal and opposite accelerations along the line joining them.
 * The force magnitude comes from Force, which subclasses override; the base returns 0.0.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class NodeConnectingSpring : Spring
    {
        private Node _mass1;
        private Node _mass2;

        public NodeConnectingSpring(Node Start, Node End, double K)
        {
            if (Start == null || End == null)
                throw new System.NullReferenceException();
            Mass1 = Start;
            Mass2 = End;
            Stiffness = K;
            SetLength(Start.Position.Distance(End.Position));
        }

        public Node Mass1
        {
            get { return _mass1; }
            set { _mass1 = value; }
        }
        public Node Mass2
        {
            get { return _mass2; }
            set { _mass2 = value; }
        }

        private void SetLength(double l)
        {

        }
        public double Length
        {
            // Recomputed from the current positions on each read.
            get { return Mass1.Position.Distance(Mass2.Position); }
        }

        public virtual double Force()
        {
            return 0.0;
        }

        public override void ApplyAccel(double StiffnessDamping, double RampValue)
        {
            // Points from Mass1 to Mass2; e.g. Force 10 with both factors 1 and masses of 2 moves
            // each free node's acceleration by 5, Mass1 toward Mass2 and Mass2 toward Mass1.
            Vector3d applied = (Mass2.Position - Mass1.Position).UnitVector() * (Force()*StiffnessDamping*RampValue);
            // Fixed nodes are skipped, and accelerations add to the stored value, so several
            // springs sum.
            if (!Mass1.Fixed)
                Mass1.Acceleration = Mass1.Acceleration + applied / Mass1.Mass;
            if (!Mass2.Fixed)
                Mass2.Acceleration = Mass2.Acceleration - applied / Mass2.Mass;
        }

    }
}
