/*
 * Smooths an integer sequence in place: it first removes the least-squares straight-line trend,
 * then replaces every sample with a locally weighted quadratic fit evaluated at that sample. Do
 * runs the two steps in this order, so the output holds smoothed residuals around the trend, not
 * the original level. The weights follow a Gaussian-shaped curve whose width scales with the
 * cutoff, and each local fit solves a 3x3 system in ludecomp. Results are truncated to int after
 * each step.
 */
using System;

namespace eTiling.XD
{
    internal static class LowpassFilter
    {
        private const double Alpha = 0.46971863935;

        /// <summary>
        /// Modifies _value in place; an empty array goes through both steps unchanged.
        /// </summary>
        public static void Do(int[] _value, double _cutoff)
        {
            Regress(_value);
            Lowpass(_value, _cutoff);
        }

        /// <summary>
        /// Fits y = a*i + b by least squares and subtracts it. For [1,3,5]: mean 3, mean index 1,
        /// sa2 = 2, sab = 4, so a = 2, b = 1 and every residual is 0. Using i instead of (i - mxb)
        /// in sab gives the same sum, because the residuals about the mean sum to zero.
        /// </summary>
        private static void Regress(int[] _motions)
        {
            double mya = 0, myb = 0, sab = 0, sa2 = 0, mxb = 0;
            double a = 0, b = 0, yy;
            int i;
            for (i = 0; i < _motions.Length; i++)
            {
                myb += _motions[i];
                mxb += i;
            }
            if (_motions.Length > 0)
            {
                mya = myb / _motions.Length;
                mxb /= _motions.Length;
            }
            for (i = 0; i < _motions.Length; i++)
            {
                sa2 += (i - mxb) * (i - mxb);
                sab += i * (_motions[i] - mya);
            }
            // With a single sample sa2 is 0, a and b stay 0, and the value passes through
            // unchanged.
            if (sa2 > 0)
            {
                a = sab / sa2;
                b = mya - a * mxb;
            }
            for (i = 0; i < _motions.Length; i++)
            {
                yy = _motions[i] - (a * i + b);
                // The cast truncates toward zero, so a residual of -0.7 becomes 0.
                _motions[i] = (int)yy;
            }
        }

        private static void Lowpass(int[] _motions, double _cutoff)
        {
            double[] f;
            double[] g;
            double th;
            int j, a;
            // The window half-width is the cutoff truncated to int; a cutoff below 2 is raised to
            // 2 so the one-sided windows at the ends still hold three points for the quadratic fit.
            int tps = (int)_cutoff;
            if (tps < 2)
            {
                tps = 2;
                _cutoff = 2;
            }
            g = new double[_motions.Length + 2];
            f = new double[tps + 2];
            for (j = 0; j < tps; j++)
            {
                f[j] = 0;
            }
            for (j = 0; j < _motions.Length; j++)
            {
                g[j] = 0;
            }

            // Weights fall off with distance j and widen as _cutoff grows. With a cutoff of 5.7,
            // tps is 5 and the window covers offsets -5 to 5.
            for (j = 0; j <= tps; j++)
            {
                f[j] = 2.128934038861662 / _cutoff * Math.Exp(-Math.PI * Math.Pow(j / Alpha / _cutoff, 2));
            }
            th = 0;
            double gs, sumxt, sumt, sumty, sumx, sumxy, sumx2, sumx3, sumx4, sumx2y, y;
            // Sums the weights over both sides of the window, so after the division below the
            // symmetric kernel totals 1.
            for (j = -tps; j <= tps; j++)
            {
                th += f[Math.Abs(j)];
            }
            double[,] syx = new double[3, 4];
            for (j = 0; j <= tps; j++)
            {
                f[j] /= th;
            }
            for (j = 0; j < _motions.Length; j++)
            {
                sumt = 0;
                sumxt = 0;
                sumx2 = 0;
                sumx3 = 0;
                sumx4 = 0;
                sumty = 0;
                sumxy = 0;
                sumx2y = 0;
                // Near the ends only offsets that fall inside the array count, so the window
                // becomes one-sided; at j = 0 only offsets 0 to tps are used.
                for (a = -tps; a <= tps; a++)
                {
                    if (a + j >= 0 && a + j < _motions.Length)
                    {
                        th = a;
                        double lambda = f[Math.Abs(a)];
                        y = _motions[j + a];
                        sumt += lambda;
                        sumxt += lambda * th;
                        sumx2 += lambda * th * th;
                        sumx3 += lambda * th * th * th;
                        sumx4 += lambda * th * th * th * th;
                        sumty += lambda * y;
                        sumxy += lambda * th * y;
                        sumx2y += lambda * th * th * y;
                    }
                }
                // Normal equations of the weighted fit y = c0 + c1*t + c2*t^2 in the offset t,
                // with the right-hand sides in column 3.
                syx[0, 0] = sumt;
                syx[0, 1] = sumxt;
                syx[0, 2] = sumx2;
                syx[0, 3] = sumty;
                syx[1, 0] = sumxt;
                syx[1, 1] = sumx2;
                syx[1, 2] = sumx3;
                syx[1, 3] = sumxy;
                syx[2, 0] = sumx2;
                syx[2, 1] = sumx3;
                syx[2, 2] = sumx4;
                syx[2, 3] = sumx2y;
                ludecomp(syx);
                // c0 is the fitted value at offset 0, that is at sample j itself, so it becomes
                // the smoothed value.
                gs = syx[0, 3];
                g[j] = gs;
            }
            for (j = 0; j < _motions.Length; j++)
            {
                _motions[j] = (int)g[j];
            }
        }

        /// <summary>
        /// Solves the 3x3 system held in the first three columns of a by Gaussian elimination
        /// without pivoting, and leaves the solution in column 3 of a.
        /// </summary>
        private static void ludecomp(double[,] a)
        {

            int mm = 3;
            int m, j, i;
            double el;
            double sum;
            for (m = 0; m < mm; m++)
            {
                // Each pivot row is scaled so the pivot becomes 1, and that row is eliminated from
                // the rows below.
                el = 1.0 / a[m, m];
                for (i = m + 1; i < mm + 1; i++)
                {
                    a[m, i] *= el;
                    for (j = m + 1; j < mm; j++)
                        a[j, i] = a[j, i] - a[j, m] * a[m, i];
                }
            }

            // Back-substitution: the test decrements m before each pass, so it runs for rows 1 and
            // 0; row 2 is already solved by the elimination.
            for (m = mm - 1; (m -= 1) >= 0;)
            {
                for (i = mm; i < mm + 1; i++)
                {
                    sum = a[m, i];
                    for (j = m + 1; j < mm; j++)
                        sum -= a[m, j] * a[j, i];
                    a[m, i] = sum;
                }
            }
        }
    }
}
