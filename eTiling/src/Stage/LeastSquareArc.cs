/*
 * Fits a circle to points by linear least squares, writing x² + y² = a·x + b·y + c so that a, b
 * and c come from 3×3 normal equations. LeastSQMforArc runs BaseMatrix, InverseMatrix3D and
 * MultipleMatrix3D in that order, and they pass data through the instance arrays tBB, tBA, inv and
 * res. It then turns a, b and c into a centre and radius. The arrays are reused on every call, and
 * BaseMatrix resets the sums first.
 */
using System;

namespace eTiling.Stage
{
    class LeastSquareArc
    {
        double[] tBA = new double[3];
        double[,] tBB = new double[3, 3]; // (X^T)X

        double[,] inv = new double[3, 3]; // inverse Matrix
        double[] res = new double[3];

        public bool LeastSQMforArc(double[] pDataX, double[] pDataY, out double cx, out double cy, out double cr)
        {

            // The point count comes from pDataX alone, so pDataY needs at least as many entries.
            BaseMatrix(pDataX, pDataY, pDataX.Length); // A and B;

            if (InverseMatrix3D())
            {
                MultipleMatrix3D();

                // A circle (x−cx)² + (y−cy)² = r² expands to a = 2cx, b = 2cy and c = r² − cx² −
                // cy², which these lines invert. Example: points (1,0), (0,1), (−1,0) and (0,−1)
                // give res = (0, 0, 1), so the centre is (0,0) and the radius is 1.
                cx = res[0] / 2.0;
                cy = res[1] / 2.0;
                // The third normal equation makes c + cx² + cy² the mean squared distance of the
                // points from the centre, so the root's argument is not negative apart from
                // rounding.
                cr = Math.Sqrt(res[2] + (cx * cx) + (cy * cy));

                return true;
            }
            else
            {
                // Reached only when the determinant is exactly zero, for example with an empty
                // array, where every sum is 0.
                cx = 0;
                cy = 0;
                cr = 0;
                return false;
            }
        }

        // baseMatrix
        void BaseMatrix(double[] pDataX, double[] pDataY, int n)
        {
            Array.Clear(tBA, 0, tBA.Length);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    tBB[i, j] = 0;

            for (int i = 0; i < n; i++)
            {
                double xi = pDataX[i];
                double yi = pDataY[i];
                double xi2 = xi * xi;
                double yi2 = yi * yi;
                double sumS = xi2 + yi2;
                tBA[0] += xi * sumS;
                tBA[1] += yi * sumS;
                tBA[2] += sumS;
                double cross = xi * yi;
                double mirror = cross;
                tBB[0, 0] += xi2;
                tBB[0, 1] += cross;
                tBB[1, 0] += mirror;
                tBB[1, 1] += yi2;
                tBB[2, 0] += xi;
                tBB[2, 1] += yi;
            }
            // The matrix is symmetric. The bottom row's sums of x and y are mirrored into the last
            // column, and the corner holds the point count.
            tBB[0, 2] = tBB[2, 0];
            tBB[1, 2] = tBB[2, 1];
            tBB[2, 2] = n;

        }

        // matrix inversion
        bool InverseMatrix3D() // 3x3 Matrix
        {

            double a = tBB[0, 0];
            double b = tBB[0, 1];
            double c = tBB[0, 2];
            double d = tBB[1, 0];
            double e = tBB[1, 1];
            double f = tBB[1, 2];
            double g = tBB[2, 0];
            double h = tBB[2, 1];
            double i = tBB[2, 2];

            // The determinant is found by cofactor expansion. The entries below are the adjugate
            // divided by it.
            double divider = a * e * i
                            - a * f * h
                            + d * c * h
                            - d * b * i
                            + g * b * f
                            - g * c * e;

            bool value = false;
            if (divider != 0)
            {
                inv[0, 0] = (e * i - f * h) / divider;
                inv[0, 1] = (c * h - b * i) / divider;
                inv[0, 2] = (b * f - c * e) / divider;
                inv[1, 0] = (f * g - d * i) / divider;
                inv[1, 1] = (a * i - c * g) / divider;
                inv[1, 2] = (c * d - a * f) / divider;
                inv[2, 0] = (d * h - e * g) / divider;
                inv[2, 1] = (b * g - a * h) / divider;
                inv[2, 2] = (a * e - b * d) / divider;
                value = true;
            }
            return value;
        }

        // matrix multiple
        void MultipleMatrix3D() // 3x3, 1x3
        {
            // res = inv · tBA solves the normal equations for a, b and c.
            res[0] = inv[0, 0] * tBA[0] + inv[0, 1] * tBA[1] + inv[0, 2] * tBA[2];
            res[1] = inv[1, 0] * tBA[0] + inv[1, 1] * tBA[1] + inv[1, 2] * tBA[2];
            res[2] = inv[2, 0] * tBA[0] + inv[2, 1] * tBA[1] + inv[2, 2] * tBA[2];
        }

    }
}
