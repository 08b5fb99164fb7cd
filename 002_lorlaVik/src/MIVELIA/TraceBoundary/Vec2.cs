using System;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// 2D point or vector in drawing units. Equality is exact, with no tolerance.
    /// </summary>
    public struct Vec2 : IEquatable<Vec2>
    {
        public double X, Y;

        public Vec2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Vec2 operator +(Vec2 a, Vec2 b) { return new Vec2(a.X + b.X, a.Y + b.Y); }
        public static Vec2 operator -(Vec2 a, Vec2 b) { return new Vec2(a.X - b.X, a.Y - b.Y); }
        public static Vec2 operator -(Vec2 a) { return new Vec2(-a.X, -a.Y); }
        public static Vec2 operator *(Vec2 a, double k) { return new Vec2(a.X * k, a.Y * k); }
        public static Vec2 operator *(double k, Vec2 a) { return new Vec2(a.X * k, a.Y * k); }
        public static Vec2 operator /(Vec2 a, double k) { return new Vec2(a.X / k, a.Y / k); }
        public static bool operator ==(Vec2 a, Vec2 b) { return a.Equals(b); }
        public static bool operator !=(Vec2 a, Vec2 b) { return !a.Equals(b); }

        /// <summary>
        /// Euclidean length.
        /// </summary>
        public double Length { get { return Math.Sqrt(X * X + Y * Y); } }
        public double Dot(Vec2 o) { return X * o.X + Y * o.Y; }
        /// <summary>
        /// Z of the 3D cross product, x1*y2 - y1*x2: positive when o lies counter-clockwise of
        /// this vector. Orientation tests of the engine rest on this sign.
        /// </summary>
        public double Cross(Vec2 o) { return X * o.Y - Y * o.X; }
        public double DistanceTo(Vec2 o) { return (o - this).Length; }

        public bool Equals(Vec2 o) { return X == o.X && Y == o.Y; }
        public override bool Equals(object obj) { return obj is Vec2 && Equals((Vec2)obj); }
        public override int GetHashCode() { return X.GetHashCode() * 397 ^ Y.GetHashCode(); }
    }
}
