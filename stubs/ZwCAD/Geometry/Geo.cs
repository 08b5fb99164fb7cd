// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): shared math of the stand-in's geometry types (internal).

namespace ZwSoft.ZwCAD.Geometry
{
    internal static class Geo
    {
        internal const double TwoPi = 2 * Math.PI;
        /// <summary>The angle brought into [0, 2π).</summary>
        internal static double Norm2Pi(double a) { a %= TwoPi; if (a < 0) a += TwoPi; return a >= TwoPi ? 0 : a; }
        /// <summary>Whether angle a lies on the counter-clockwise sweep start..end (end ≥ start), within tolA radians.</summary>
        internal static bool InSweep(double a, double start, double end, double tolA)
        {
            if (end - start >= TwoPi - tolA) return true;
            double d = Norm2Pi(a - start);
            return d <= end - start + tolA || d >= TwoPi - tolA;
        }
        /// <summary>
        /// Intersections of the line p0 + s·d with the ellipse c + u·a·cos t + v·b·sin t (u, v unit and
        /// perpendicular). Yields (s, t) pairs: line parameter and eccentric angle in [0, 2π).
        /// </summary>
        internal static List<(double s, double t)> ConicLine(Point3d c, Vector3d u, Vector3d v, double a, double b, Point3d p0, Vector3d d, double tol)
        {
            var res = new List<(double, double)>();
            var n = u.CrossProduct(v); var w = c.GetVectorTo(p0);
            double x0 = w.DotProduct(u), y0 = w.DotProduct(v), z0 = w.DotProduct(n), dx = d.DotProduct(u), dy = d.DotProduct(v), dz = d.DotProduct(n);
            double r = Math.Min(a, b);
            void Try(double s, bool check)
            {
                double x = x0 + s * dx, y = y0 + s * dy;
                if (check && Math.Abs(Math.Sqrt(x * x / (a * a) + y * y / (b * b)) - 1) * r > tol) return;
                res.Add((s, Norm2Pi(Math.Atan2(y / b, x / a))));
            }
            if (Math.Abs(dz) > 1e-9 * d.Length)
            {   // crosses the ellipse's plane: at most one point
                Try(-z0 / dz, true);
                return res;
            }
            if (Math.Abs(z0) > tol) return res;
            double A = dx * dx / (a * a) + dy * dy / (b * b), B = 2 * (x0 * dx / (a * a) + y0 * dy / (b * b)), C = x0 * x0 / (a * a) + y0 * y0 / (b * b) - 1;
            if (A == 0) return res;
            double disc = B * B - 4 * A * C;
            if (disc < 0) { Try(-B / (2 * A), true); return res; }
            double q = Math.Sqrt(disc), s1 = (-B - q) / (2 * A), s2 = (-B + q) / (2 * A);
            Try(s1, false);
            if ((s2 - s1) * d.Length > tol) Try(s2, false);
            return res;
        }
        /// <summary>Intersections of two coplanar circles (normal n); points on both.</summary>
        internal static List<Point3d> CircleCircle(Point3d c1, double r1, Point3d c2, double r2, Vector3d n, double tol)
        {
            var res = new List<Point3d>();
            var e = c1.GetVectorTo(c2); double d = e.Length;
            if (d <= tol || d > r1 + r2 + tol || d < Math.Abs(r1 - r2) - tol) return res;
            e /= d;
            double a = (d * d + r1 * r1 - r2 * r2) / (2 * d), h = Math.Sqrt(Math.Max(0, r1 * r1 - a * a));
            var m = c1 + e * a; var side = n.CrossProduct(e).GetNormal();
            res.Add(m - side * h);
            if (h > tol) res.Add(m + side * h);
            return res;
        }
        internal static Point3d[] OrNull(List<Point3d> pts) => pts.Count == 0 ? null : pts.ToArray();
    }
}
