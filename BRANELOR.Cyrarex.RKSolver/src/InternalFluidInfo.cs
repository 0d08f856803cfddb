/*
 * Holds a line element's internal fluid head and density, and derives the fluid mass per unit
 * length for a given bore.
 */
using System;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Stores fluid information about a line element
    /// </summary>
    public class InternalFluidInfo
    {
        private float head;
        private float density;

        public InternalFluidInfo(float head, float fluidDensity)
        {
            this.head = head;
            this.density = fluidDensity;
        }

        public float Head
        {
            get { return this.head; }
        }

        public float Density
        {
            get { return this.density; }
        }

        // Influences a weight term
        public float GetInternalFluidMassPerUnitLength(float di)
        {
            // Full bore area times density: di 0.2 and density 1025 give pi·0.01·1025 ≈ 32.2.
            return (float)(Math.PI * Math.Pow(di / 2.0, 2)) * this.Density; // Area*Density
        }
    }
}
