/*
 * Fits a plane to 2D points by turning each point into five 3D samples for FlatRegression.
 * GetValue then reads the plane on the Y = 0 line, giving a height for any X.
 */
using System.Drawing;


namespace eTiling.Stage
{
    #region 平面近似
    //ガウス消去法を使った最小二乗法で平面の回帰を行う。
    internal class InlineFlatApproximate
    {
        private const int Dummies = 5;
        private readonly FlatRegression plane;


        public InlineFlatApproximate(Point[] _points)
        {
            Point3[] points = new Point3[_points.Length * Dummies];
            for (int i = 0; i < _points.Length; i++)
            {
                for (int j = 0; j < Dummies; j++)
                {
                    // Point i fills slots i*5 to i*5+4; for example, point 2 uses slots 10 to 14.
                    // Each copy keeps X, takes Y = 0, 100, 200, 300 or 400, and moves the original
                    // Y to Z.
                    int index = i * Dummies + j;
                    points[index] = new Point3();
                    points[index].X = _points[i].X;
                    points[index].Y = j * 100;
                    points[index].Z = _points[i].Y;
                }
            }

            plane = new FlatRegression(points);
        }


        public double GetValue(double _x)
        {
            return plane.GetValue(_x, 0);
        }
    }
    #endregion
}
