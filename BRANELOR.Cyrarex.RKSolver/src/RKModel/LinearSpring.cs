/*
 * Spring whose force grows linearly with stretch beyond a stored rest length.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class LinearSpring : NodeConnectingSpring
    {
        private double _origLen;

        public LinearSpring(Node Start, Node End, double K, double OrigLen)
            : base(Start, End, K)
        {
            this.OrigLen = OrigLen;
        }

        private double OrigLen
        {
            set
            {
                _origLen = value;
            }
            get
            {
                return _origLen;
            }
        }

        /// <summary>
        /// Positive when stretched and negative when compressed; for example, length 2.5, rest
        /// length 2 and stiffness 100 give 50.
        /// </summary>
        public override double Force()
        {
            return (Length - OrigLen) * Stiffness;
        }
    }
}
