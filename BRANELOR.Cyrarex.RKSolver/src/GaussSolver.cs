using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// This class contains methods to solve a linear system of equations using Gauss's elimination method.
    /// </summary>
    /// <remarks>From reference Walter Zurmuhl, from the book matrices and their applications in mechanics 1955.</remarks>
    public class GaussSolver
    {
        /// <summary>
        /// Constructor; the equations [A]{X}={B} are solved through the static Solve method.
        /// </summary>
        public GaussSolver()
        {
        }

        /// <summary>
        /// This method is used to solve the linear equations using Gauss's elimination method.
        /// The resulting vector is stored in mtr2.
        /// </summary>
        /// <param name="mtr1">Matrix A</param>
        /// <param name="mtr2">Matrix B</param>
        /// <returns>True if the system was solved, false if it is singular.</returns>
        static public bool Solve(double[,] mtr1, double[,] mtr2)
        {
            // Gauss-Jordan elimination with full pivoting. mtr1 must be square (nord by nord) and
            // mtr2 must have nord rows. Both are changed in place: mtr2 ends up holding the
            // solution and mtr1 its inverse.
            int nord, m, i, k, j, band, col;

            double aw, awx, help;

            nord = mtr1.GetLength(0);
            m = mtr2.GetLength(1);

            // set all check elements

            int[] control1 = new int[nord];
            int[] store1 = new int[nord];
            int[] store2 = new int[nord];

            for (i = 0; i < nord; i++)
            {
                control1[i] = 0;
            }

            //     gauss elimination

            for (i = 0; i < nord; i++)
            {
                //   search for max element

                aw = 0.0;
                band = 0;
                col = 0;

                // Searches every row and column not yet used as a pivot for the entry with the
                // largest absolute value.
                for (j = 0; j < nord; j++)
                {
                    if (control1[j] != 1)
                    {
                        //  elements not yet used

                        for (k = 0; k < nord; k++)
                        {
                            if (control1[k] == 0)
                            {
                                if (Math.Abs(mtr1[j, k]) > aw)
                                {
                                    aw = Math.Abs(mtr1[j, k]);
                                    band = j;
                                    col = k;
                                }
                            }
                            else
                            {
                                // A column counter above 1 would mean the same column was
                                // chosen as a pivot twice; the system is then reported as
                                // singular.
                                if (control1[k] > 1)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                // If every remaining entry is 0, aw stays 0 and col falls back to 0; the zero
                // pivot test further down then reports the system as singular.
                control1[col] = control1[col] + 1;

                //    replace lines band and col

                if (band != col)
                {
                    for (j = 0; j < nord; j++)
                    {
                        awx = mtr1[band, j];
                        mtr1[band, j] = mtr1[col, j];
                        mtr1[col, j] = awx;
                    }

                    for (j = 0; j < m; j++)
                    {
                        awx = mtr2[band, j];
                        mtr2[band, j] = mtr2[col, j];
                        mtr2[col, j] = awx;
                    }
                }
                store1[i] = band;
                store2[i] = col;

                if (aw == 0.0)
                {
                    return false;
                }

                //    unit multiplyer

                help = 1.0 / mtr1[col, col];
                // The pivot is set to 1 before scaling so that, once the row is multiplied by
                // help, this position holds 1/pivot, the inverse's entry.
                mtr1[col, col] = 1.0;
                for (j = 0; j < nord; j++)
                {
                    mtr1[col, j] = mtr1[col, j] * help;
                }

                for (j = 0; j < m; j++)
                {
                    mtr2[col, j] = mtr2[col, j] * help;
                }

                //    complete elimination

                for (j = 0; j < nord; j++)
                {
                    if (j != col)
                    {
                        awx = mtr1[j, col];
                        // Likewise, this entry is cleared first so the subtraction leaves
                        // -awx/pivot here, the inverse's entry.
                        mtr1[j, col] = 0.0;

                        for (k = 0; k < nord; k++)
                        {
                            mtr1[j, k] = mtr1[j, k] - mtr1[col, k] * awx;
                        }

                        for (k = 0; k < m; k++)
                        {
                            mtr2[j, k] = mtr2[j, k] - mtr2[col, k] * awx;
                        }
                    }
                }
            }

            //    exchange lines

            for (i = nord; i > 0; i--)
            {
                if (store1[i - 1] != store2[i - 1])
                {
                    k = store1[i - 1];
                    col = store2[i - 1];

                    for (j = 0; j < nord; j++)
                    {
                        awx = mtr1[j, k];
                        mtr1[j, k] = mtr1[j, col];
                        mtr1[j, col] = awx;
                    }
                }
            }

            return true;
        }
    }
}
