namespace eTiling
{
    /// <summary>
    /// A stage point: X, Y in pulses and the height Z.
    /// </summary>
    public struct Point3
    {
        public int X;
        public int Y;
        public double Z;

        public Point3(int x, int y, int z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
