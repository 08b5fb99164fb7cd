namespace lorlaVik.AutoCad
{
    /// <summary>
    /// A 2D vector for the segment intersection of Intersect2dExtension. The default vector is
    /// (0, 0).
    /// </summary>
    public class Vector
    {
        public double X;
        public double Y;

        public Vector() { }
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Vector operator -(Vector v, Vector w) => new Vector(v.X - w.X, v.Y - w.Y);
        public static Vector operator +(Vector v, Vector w) => new Vector(v.X + w.X, v.Y + w.Y);
        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator *(Vector v, Vector w) => v.X * w.X + v.Y * w.Y;
        public static Vector operator *(double mult, Vector v) => new Vector(v.X * mult, v.Y * mult);
        /// <summary>
        /// Z of the 3D cross product: positive when w turns counter-clockwise from this.
        /// </summary>
        public double Cross(Vector w) => X * w.Y - Y * w.X;
    }

    /// <summary>
    /// A segment between two vectors.
    /// </summary>
    public class VectorLine
    {
        public Vector Start;
        public Vector End;
    }
}
