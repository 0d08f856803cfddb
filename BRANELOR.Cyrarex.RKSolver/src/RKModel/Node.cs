/*
 * Represents one point mass of the model. Its mass and fixed flag are set once in the constructor,
 * while position, velocity and acceleration can be set freely. It also holds internal scratch
 * arrays for gathered forces and RK4 stage increments. SaveLast snapshots position and velocity so
 * they can be read back as PreviousPosition and PreviousVelocity, and ClearForces resets the force
 * arrays between steps.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class Node
    {
        private double _mass;
        private bool _isFixed;
        private Vector3d _p, _v, _a;
        private Vector3d _plast, _vlast;

        /// <summary>
        /// Left null by the constructor; ClearForces skips either array while it is null.
        /// </summary>
        internal Vector3d[] VertebraForce;
        internal Vector3d[] AppliedForce;

        // The four RK4 stage increments of position (KVk1) and velocity (KIk1).
        internal Vector3d[] KIk1;
        internal Vector3d[] KVk1;

        public Node(double MassVal, bool IsFixed, Vector3d Pos)
        {
            SetMass(MassVal);
            SetFixed(IsFixed);
            // Previous position and velocity are not set here; they hold a snapshot only after
            // SaveLast runs.
            Position = Pos;
            Velocity = new Vector3d();
            Acceleration = new Vector3d();
        }

        private void SetMass(double mass)
        {
            _mass = mass;
        }
        public double Mass
        {
            get { return _mass; }
        }

        private void SetFixed(bool isFixed)
        {
            _isFixed = isFixed;
        }
        public bool Fixed
        {
            get { return _isFixed; }
        }

        public Vector3d Position
        {
            get { return _p; }
            set { _p = value; }
        }
        public Vector3d Velocity
        {
            get { return _v; }
            set { _v = value; }
        }
        public Vector3d Acceleration
        {
            get { return _a; }
            set { _a = value; }
        }

        private void SetPlast(Vector3d p) { _plast = p; }
        internal Vector3d GetPlast() { return _plast; }
        private void SetVlast(Vector3d v) { _vlast = v; }
        internal Vector3d GetVlast() { return _vlast; }
        internal Vector3d PreviousPosition { get { return GetPlast(); } }
        internal Vector3d PreviousVelocity { get { return GetVlast(); } }

        /// <summary>
        /// Zeroes the forces gathered on the node during the last step.
        /// </summary>
        internal void ClearForces()
        {
            foreach (Vector3d[] forces in new[] { VertebraForce, AppliedForce })
                if (forces != null)
                    for (int i = 0; i < forces.Length; i++)
                        forces[i] = new Vector3d();
        }
          
        internal void SaveLast()
        {
            // New vectors are built from the current values, so the snapshot does not share
            // objects with Position and Velocity.
            SetPlast(new Vector3d(Position));
            SetVlast(new Vector3d(Velocity));
        }
  
    }

}
