/*
 * Base for regression fits that solve a k×k linear system. gauss LU-factors the matrix in place
 * with scaled partial pivoting through lu and throws if the determinant comes back zero. Otherwise
 * solve runs forward and back substitution and writes the answer into sol. Subclasses must
 * allocate sol with at least k entries before calling gauss, and mat is overwritten.
 */
using System;

namespace eTiling.Stage
{
    abstract class RegressionBase
    {
        //解
        protected double[] sol;

        public abstract double GetValue(double x, double y);

        protected void gauss(int k, double[,] mat, double[] vec)
        {
            int[] ip = new int[k];
            if (lu(k, mat, ip) == 0.0)
            {
                // lu returns 0 when a row is all zeros or a pivot is exactly zero, so a singular
                // system throws here instead of producing a solution.
                throw new InvalidOperationException();
            }
            solve(k, mat, vec, ip);
        }

        protected double lu(int n, double[,] mat, int[] ip)
        {/* LU分解 */
            int i, j, ii;
            int idx = 0;
            int ip2;
            double a, max;
            double det = 0;
            double[] vv = new double[n];
            for (i = 0; i < n; i++)
            {
                ip[i] = i;
                max = 0.0;
                for (j = 0; j < n; j++)
                {
                    a = Math.Abs(mat[i, j]);
                    if (a > max)
                    {
                        max = a;
                    }
                }
                if (max == 0.0)
                {
                    return det;
                }
                // Each row's scale is 1 divided by its largest magnitude, so pivots are compared
                // by size relative to their own row. For example, row (2, 8) scores its first
                // column as 0.25.
                vv[i] = 1.0 / max;
            }
            det = 1.0;
            for (j = 0; j < n; j++)
            {
                max = -1;
                for (i = j; i < n; i++)
                {
                    ip2 = ip[i];
                    a = Math.Abs(mat[ip2, j]) * vv[ip2];
                    if (a > max)
                    {
                        max = a;
                        idx = i;
                    }
                }
                ip2 = ip[idx];
                // Rows are never moved in mat; only the permutation ip is swapped, and each swap
                // flips the determinant's sign.
                if (idx != j)
                {
                    ip[idx] = ip[j];
                    ip[j] = ip2;
                    det *= -1.0;
                }
                max = mat[ip2, j];
                det *= max;

                if (max == 0.0)
                {
                    return det;
                }
                for (i = j + 1; i < n; i++)
                {
                    ip2 = ip[i];
                    // The multiplier is stored in place below the diagonal, so mat ends up holding
                    // L, with an implied unit diagonal, and U together.
                    a = (mat[ip2, j] /= max);/* 多用を避ける */
                    for (ii = j + 1; ii < n; ii++)
                    {
                        mat[ip2, ii] -= a * mat[ip[j], ii];
                    }
                }
            }
            return det;
        }/* LU 分解 */


        protected void solve(int n, double[,] mat, double[] vec, int[] ip)
        {/* 解く */
            int i;
            int j;
            int l;
            double k;

            // Forward substitution with L, reading vec in pivot order through ip; vec itself is
            // not changed.
            for (i = 0; i < n; i++)
            {
                l = ip[i];
                k = vec[l];
                for (j = 0; j < i; j++)
                {
                    k -= mat[l, j] * sol[j];
                }
                sol[i] = k;
            }
            // Back substitution with U. A zero diagonal entry sets that unknown to 0 rather than
            // dividing.
            for (i = n - 1; i >= 0; i--)
            {/* 代入 */
                k = sol[i];
                l = ip[i];
                for (j = i + 1; j < n; j++)
                {
                    k -= mat[l, j] * sol[j];
                }
                if (mat[l, i] != 0)
                {
                    sol[i] = k / mat[l, i];
                }
                else
                {
                    sol[i] = 0;
                }
            }
        }/* 解く */
    }
}
