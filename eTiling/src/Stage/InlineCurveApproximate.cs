/*
 * Fits a curve to 2D points by turning each point into five 3D samples for CurveRegression.
 * GetValue reads that fit back on the Y = 0 line, giving a height for any X.
 */
using System.Drawing;

namespace eTiling.Stage
{
    //ガウス消去法を使った最小二乗法で放物線の回帰を行う。forや配列を使用
    internal class InlineCurveApproximate
    {
        private const int Dummies = 5;
        private readonly CurveRegression curve;


        public InlineCurveApproximate(Point[] _points)
        {
            Point3[] points = new Point3[_points.Length * Dummies];
            for (int i = 0; i < _points.Length; i++)
            {
                for (int j = 0; j < Dummies; j++)
                {
                    // Copies of point i fill slots i*5 to i*5+4, at Y = 0, 100, 200, 300 and 400,
                    // with the original Y moved to Z. The height is therefore the same all along
                    // the added axis.
                    int index = i * Dummies + j;
                    points[index] = new Point3();
                    points[index].X = _points[i].X;
                    points[index].Y = j * 100;
                    points[index].Z = _points[i].Y;
                }
            }

            curve = new CurveRegression(points);
        }

        public double GetValue(double _x)
        {
            return curve.GetValue( _x , 0);
        }
    }
}
