/*
 * Represents a plane by one point and the cross product of two edge vectors, and solves it for Z
 * at a given X and Y.
 */
using System.Drawing;

namespace eTiling.Stage
{
    //1点と3次元の法線ベクトルからなる平面
    internal class PlaneFunction
    {
        private readonly Point3 p1;
        private readonly double dx;
        private readonly double dy;
        private readonly double dz;

        //3つの点から平面を生成
        public PlaneFunction(Point3 _p1, Point3 _p2, Point3 _p3)
        {
            p1 = _p1;
            // The normal is (p2 − p1) × (p3 − p1). For example, (0,0,0), (1,0,1) and (0,1,2) give
            // (−1, −2, 1).
            dx = (double)(_p2.Y - _p1.Y) * (_p3.Z - _p1.Z) - (double)(_p3.Y - _p1.Y) * (_p2.Z - _p1.Z);
            dy = (double)(_p2.Z - _p1.Z) * (_p3.X - _p1.X) - (double)(_p3.Z - _p1.Z) * (_p2.X - _p1.X);
            dz = (double)(_p2.X - _p1.X) * (_p3.Y - _p1.Y) - (double)(_p3.X - _p1.X) * (_p2.Y - _p1.Y);
        }

        //X座標、Y座標の組から、Z座標を算出
        public int Calc(Point _p)
        {
            return Calc(_p.X, _p.Y);
        }
        public int Calc(int _x, int _y)
        {
            if (dz != 0)
            {
                // Solves dx(x−x1) + dy(y−y1) + dz(z−z1) = 0 for z and truncates toward zero. With
                // the example plane, the point (1,1) gives 3.
                return (int)(p1.Z - (dx * (_x - p1.X) + dy * (_y - p1.Y)) / dz);
            }
            else
            {
                // dz is zero when the three points are collinear or the plane is vertical. Z is
                // then undefined, and 0 is returned.
                return 0;
            }
        }
    }
}
