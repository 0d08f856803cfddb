/*
 * Relaxes a node-and-spring network to rest with fixed-step fourth-order Runge–Kutta, run in
 * blocks of 1000 steps until the largest free-node acceleration is 0.001 or less. TimeStep moves
 * the nodes through four stages, and StepAccel rebuilds accelerations at each stage from gravity,
 * damping and springs. Nodes and Springs must be set before Solve.
 */
namespace BRANELOR.Cyrarex.RKSolver.RKModel
{
    public class Model
    {
        private Vector3d _Gravity;
        private double _Viscosity;
        private double _Drag;
        private double _Tdelta;
        private double _Tcutoff;
        private Node[] _nodes;
        private Spring[] _springs;

        public Model()
        {
            InitModel(-9.81);
        }

        public Model(double Gravity)
        {
            InitModel(Gravity);
        }

        public Node[] Nodes
        {
            get { return _nodes; }
            set { _nodes = value; }
        }
        public Spring[] Springs
        {
            set { _springs = value; }
            get { return _springs; }
        }

        /// <summary>
        /// Gravity goes on the X axis with its sign flipped, so the default -9.81 yields (9.81, 0,
        /// 0). Each step is 0.01, and the spring ramp lasts 0.5.
        /// </summary>
        private void InitModel(double G)
        {
            //Create the values
            this._Gravity = new Vector3d(G * -1, 0, 0);
            this._Viscosity = 0.30;
            this._Drag = 0.1;
            this._Tdelta = 0.01;
            this._Tcutoff = 0.50;
        }

        /// <summary>
        /// Solves for the Kinematics
        /// </summary>
        public void Solve()
        {
            if (Nodes == null)
                return;

            double elapsed = 0;
            //clear the previous solution
            foreach (Node n in Nodes)
            {
                n.KIk1 = new Vector3d[4];
                n.KVk1 = new Vector3d[4];
            }

            // Starting above the threshold makes the loop run at least one block.
            double maxAcc = 10;

            while (maxAcc > 0.001)
            {//converging on 0.001 m/s/s
                for (int i = 0; i < 1000; i++)
                {//move the solution forward by 1000  steps
                    TimeStep(ref elapsed);
                }

                // The value -1 marks that no free node was seen; if every node is fixed, it stays
                // -1 and the loop ends after the first block.
                maxAcc = -1;
                //calc the last point to see if we are finished
                foreach (Node n in Nodes)
                    if (!n.Fixed)
                    {
                        double m = n.Acceleration.Magnitude();
                        if ((maxAcc == -1) || (maxAcc < m))
                            maxAcc = m;
                    }

            }

        }

        private void TimeStep(ref double elapsed)
        {
            double C;
            // The spring factor C ramps linearly to 1 over the first 0.5 of elapsed time, reaching
            // 1 after about 50 steps; for example, elapsed 0.1 gives C 0.2.
            if (elapsed < _Tcutoff)
                C = elapsed / _Tcutoff;
            else
                C = 1;
            foreach (Node n in Nodes)
            {
                n.ClearForces();
                n.Acceleration.Zero();
                // The stages below start again from the state at the start of the step.
                n.SaveLast();
            }

            StepAccel(C);
            //RK4

            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    // Stage 1 slopes come from the saved start state; half of each moves the node
                    // to the midpoint, where the next StepAccel evaluates stage 2.
                    n.KVk1[0] = n.Velocity * _Tdelta;
                    n.KIk1[0] = n.Acceleration * _Tdelta;
                    n.Position = n.PreviousPosition + n.KVk1[0] / 2;
                    n.Velocity = n.PreviousVelocity + n.KIk1[0] / 2;
                }

            StepAccel(C);

            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    n.KVk1[1] = n.Velocity * _Tdelta;
                    n.KIk1[1] = n.Acceleration * _Tdelta;
                    n.Position = n.PreviousPosition + n.KVk1[1] / 2;
                    n.Velocity = n.PreviousVelocity + n.KIk1[1] / 2;
                }

            StepAccel(C);

            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    n.KVk1[2] = n.Velocity * _Tdelta;
                    n.KIk1[2] = n.Acceleration * _Tdelta;
                    // Stage 3 takes a full step from the start state, giving the end-point
                    // estimate for stage 4.
                    n.Position = n.PreviousPosition + n.KVk1[2];
                    n.Velocity = n.PreviousVelocity + n.KIk1[2];
                }

            StepAccel(C);

            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    n.KVk1[3] = n.Velocity * _Tdelta;
                    n.KIk1[3] = n.Acceleration * _Tdelta;
                }

            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    // The weights (k1/2 + k2 + k3 + k4/2)/3 equal the classic (k1 + 2k2 + 2k3 +
                    // k4)/6.
                    n.Position = n.PreviousPosition + (n.KVk1[0] / 2 + n.KVk1[1] + n.KVk1[2] + n.KVk1[3] / 2) / 3;
                    n.Velocity = n.PreviousVelocity + (n.KIk1[0] / 2 + n.KIk1[1] + n.KIk1[2] + n.KIk1[3] / 2) / 3;
                }

            elapsed += _Tdelta;
        }

        private void StepAccel(double C)
        {
            // Fixed nodes keep the zero acceleration set earlier. Free nodes restart from gravity
            // minus 0.30 times velocity, then each spring adds its part through ApplyAccel.
            foreach (Node n in Nodes)
                if (!n.Fixed)
                {
                    Vector3d drag = n.Velocity * _Viscosity;
                    n.Acceleration = _Gravity - drag;
                }
            foreach (Spring S in Springs)
                S.ApplyAccel(_Drag, C);
        }
    }
}
