/*
 * Spring with zero rest length: force is current length times stiffness, e.g. length 0.5 and K 200
 * give 100.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class ZeroLengthSpring : NodeConnectingSpring
    {
        public ZeroLengthSpring(Node Start, Node End, double K):base(Start,End, K)
        {

        }

        public override double Force()
        {   
            return Length * Stiffness;
        }
    }
}
