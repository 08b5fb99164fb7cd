using System;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// One boundary segment. Bulge = tan(phi/4) of the included angle, sign encodes
    /// direction: positive bulges to the left of the A-to-B chord. Bulge 0 means a straight line.
    /// </summary>
    public struct Seg
    {
        public Vec2 A, B;
        public double Bulge;
        public int Source;

        public Seg(Vec2 a, Vec2 b, double bulge = 0.0, int source = -1)
        {
            A = a;
            B = b;
            Bulge = bulge;
            Source = source;
        }
        /// <summary>
        /// True when segment is an arc (|Bulge| above near-zero).
        /// </summary>
        public bool IsArc { get { return Math.Abs(Bulge) > 1e-12; } }
        /// <summary>
        /// Included angle of the arc (4*atan(Bulge)), positive counter-clockwise. 0 for straight lines.
        /// </summary>
        public double Sweep { get { return 4.0 * Math.Atan(Bulge); } }
        /// <summary>
        /// Compute arc geometry: circle center c and radius r, start angle a0 and
        /// included sweep. Positive sweep is counter-clockwise.
        /// </summary>
        /// <param name="c">Center of circle, equidistant from A and B.</param>
        /// <param name="r">Distance between center c and equi-distant points A and B.</param>
        /// <param name="a0">Angle to A point relative to the center C</param>
        /// <param name="sweep">Included angle for the arc (4*atan(Bulge)), positive counter-clockwise</param>
        public void Arc(out Vec2 c, out double r, out double a0, out double sweep)
        {
            Vec2 e = B - A;
            double chord = e.Length;
            double k = Bulge;
            Vec2 u = new Vec2(-e.Y / chord, e.X / chord);
            Vec2 m = (A + B) * 0.5;
            // Center lies on the left chord normal at chord*(1-k*k)/(4k) from the midpoint.
            // Example: A=(0,0), B=(2,0), k=1 gives c=(1,0), r=1, sweep pi. Needs A != B and Bulge
            // != 0, since both are divisors.
            c = m + u * (0.5 * chord * (1.0 - k * k) / (2.0 * k));
            r = chord * (1.0 + k * k) / (4.0 * Math.Abs(k));
            a0 = Math.Atan2(A.Y - c.Y, A.X - c.X);
            sweep = 4.0 * Math.Atan(k);
        }
        /// <summary>
        /// Point at parameter t in [0, 1], linear chord or arc interpolation.
        /// </summary>
        public Vec2 PointAt(double t)
        {
            if (!IsArc)
                return A + (B - A) * t;
            // Arcs return the exact endpoints instead of cos/sin round-off. Lines are not clamped
            // and extrapolate outside [0,1].
            if (t <= 0.0)
                return A;
            if (t >= 1.0)
                return B;

            Vec2 c;
            double r;
            double a0;
            double sweep;
            Arc(out c, out r, out a0, out sweep);
            double ang = a0 + sweep * t;
            return new Vec2(c.X + r * Math.Cos(ang), c.Y + r * Math.Sin(ang));
        }
        /// <summary>
        /// Unit tangent at parameter t (direction of travel A to B). For a line the
        /// chord direction; for an arc, perpendicular to the radius, signed by Bulge.
        /// </summary>
        public Vec2 TangentAt(double t)
        {
            if (!IsArc)
            {
                Vec2 d = B - A;
                // A zero-length line has no direction, so the result is not finite.
                return d * (1.0 / d.Length);
            }

            double a0;
            double sweep;
            Vec2 c;
            double r;
            Arc(out c, out r, out a0, out sweep);
            double ang = a0 + sweep * t;
            // Clockwise arcs decrease the angle, so the derivative is flipped to keep travel from
            // A to B.
            double s = (sweep > 0 ? 1 : -1);

            return new Vec2(-Math.Sin(ang) * s, Math.Cos(ang) * s);
        }
        /// <summary>
        /// Signed curvature (positive when turning counter-clockwise), zero for a line.
        /// </summary>
        public double Curvature
        {
            get
            {
                if (!IsArc)
                    return 0.0;
                double r;
                double a, b;
                Vec2 c;
                Arc(out c, out r, out a, out b);
                return (Bulge > 0 ? 1 : -1) / r;
            }
        }
        /// <summary>
        /// Arc length, straight distance for a line, radius times |sweep| for an arc.
        /// </summary>
        public double Length
        {
            get
            {
                if (!IsArc)
                    return A.DistanceTo(B);
                Vec2 c;
                double r;
                double a0;
                double sweep;
                Arc(out c, out r, out a0, out sweep);
                return Math.Abs(sweep) * r;
            }
        }
        /// <summary>
        /// Sub-segment from parameter t0 to t1, with recomputed Bulge for arcs.
        /// </summary>
        /// <param name="t0">Parameter value t between 0 and 1</param>
        /// <param name="t1">Parameter value t between t0 and 1</param>
        public Seg Sub(double t0, double t1)
        {
            Seg r = new Seg(PointAt(t0), PointAt(t1), 0.0, Source);
            if (IsArc)
                r.Bulge = Math.Tan(Sweep * (t1 - t0) / 4.0);   // sub-arc reuses Bulge formula
            return r;
        }
        /// <summary>
        /// Same curve traversed B to A (Bulge negated, start/end swapped).
        /// </summary>
        public Seg Reversed() { return new Seg(B, A, -Bulge, Source); }
        /// <summary>
        /// Axis bounding box. For arcs also tests the 4 axis-extreme angles that lie inside the sweep.
        /// </summary>
        public Box Bounds()
        {
            Box b = Box.Empty;
            b.Add(A);
            b.Add(B);
            if (IsArc)
            {
                Vec2 c;
                double r;
                double a0;
                double sweep;
                Arc(out c, out r, out a0, out sweep);
                for (int i = 0; i < 4; i++)
                {
                    // 0, pi/2, pi and 3pi/2 are where x or y reaches its extreme on the circle.
                    double phi = (double)i * Math.PI / 2.0;
                    double t = ArcParam(phi, a0, sweep);
                    if (t >= 0 && t <= 1)
                        b.Add(new Vec2(c.X + r * Math.Cos(phi), c.Y + r * Math.Sin(phi)));
                }
            }

            return b;
        }
        /// <summary>
        /// Arc parameter t in [0,1] of angle phi, below 0 or above 1 when phi is outside the sweep.
        /// </summary>
        public static double ArcParam(double phi, double a0, double sweep)
        {
            // Angle is measured from a0 in the direction of travel, so clockwise arcs flip the
            // difference.
            double t = sweep > 0 ? phi - a0 : a0 - phi;
            // The C# remainder keeps the dividend's sign; the next step brings t into [0, 2*pi).
            t %= Math.PI * 2;
            if (t < 0)
                t += Math.PI * 2;
            double u = t / Math.Abs(sweep);
            // An angle just short of a full turn lies a hair before A, so it maps to a tiny
            // negative value instead of far past 1. Example: sweep pi/2, t = 2*pi - 1e-12 gives u
            // of about -6.4e-13.
            if (u > 1 && (Math.PI * 2 - t) / Math.Abs(sweep) < 1e-9)
                u = -(Math.PI * 2 - t) / Math.Abs(sweep);
            return u;
        }
        /// <summary>
        /// Distance from p to the curve. Outputs parameter t of nearest point ([0,1]).
        /// </summary>
        public double DistanceTo(Vec2 p, out double t)
        {
            if (!IsArc)
            {
                Vec2 d = B - A;
                double l2 = d.Dot(d);
                // The projection is clamped to the segment; a zero-length line gives t = 0.
                t = l2 > 0 ? Math.Max(0, Math.Min(1, (p - A).Dot(d) / l2)) : 0.0;
                return p.DistanceTo(A + d * t);
            }
            Vec2 c;
            double r;
            double a0;
            double sweep;
            Arc(out c, out r, out a0, out sweep);
            double ts = ArcParam(Math.Atan2(p.Y - c.Y, p.X - c.X), a0, sweep);
            // When the radial foot is inside the sweep the distance is to the circle; otherwise
            // the nearer endpoint wins, and ties go to A.
            if (ts >= 0 && ts <= 1)
            {
                t = ts;
                return Math.Abs(p.DistanceTo(c) - r);
            }
            double dA = p.DistanceTo(A);
            double dB = p.DistanceTo(B);
            t = dA <= dB ? 0.0 : 1.0;
            return Math.Min(dA, dB);
        }
        /// <summary>
        /// Signed bulge of the arc through three points.
        /// </summary>
        /// <param name="a">Segment start</param>
        /// <param name="m">Any point on the curve (typically the midpoint)</param>
        /// <param name="b">End point</param>
        public static double BulgeFrom3(Vec2 a, Vec2 m, Vec2 b)
        {
            Vec2 u = a - m;
            Vec2 v = b - m;
            double cross = (m - a).Cross(b - m);
            double prod = u.Length * v.Length;
            // Coincident or collinear points, with the sine of the turn below 1e-14, give a
            // straight line.
            if (prod <= 0 || Math.Abs(cross) <= 1e-14 * prod)
                return 0.0;
            double interior = Math.Abs(Math.Atan2(u.Cross(v), u.Dot(v))); // interior angle at m
            // The included angle is 2*(pi - interior), so this is the tangent of its quarter.
            // Example: a=(0,0), m=(1,-1), b=(2,0) gives interior pi/2 and bulge 1, a half circle.
            return Math.Sign(cross) * Math.Tan((Math.PI - interior) / 2.0);
        }
    }
}
