/*
 * Finds where boundary segments (straight lines or circular arcs) cross or touch, and where
 * forward rays hit them. Intersect picks LineLine, LineArc or ArcArc by segment kind, and each
 * appends (t on first segment, t on second) pairs to the caller's list. A crossing slightly past
 * an end is still accepted: tol is turned into a parameter band by dividing by the segment's
 * length, and the result is then clamped into [0,1]. Overlapping or nearly coincident segments are
 * reported only as endpoint touches through AddIfOn. Ray and RayAll return (distance along the
 * ray, t on the segment) instead.
 */
using System;
using System.Collections.Generic;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Segment / segment intersection tests for lines and arcs.
    /// </summary>
    public static class Intersector
    {
        /// <summary>
        /// All crossings of s with u. Line/line uses exact determinant solution,
        /// other cases solve the circle equations analytically.
        /// </summary>
        public static void Intersect(Seg s, Seg u, double tol, List<(double, double)> hits, double near = 0)
        {
            if (!s.IsArc && !u.IsArc)
            {
                // near is raised to at least tol, so the near-coincidence test is never tighter
                // than the crossing tolerance; only the line/line path uses near.
                LineLine(s, u, tol, Math.Max(near, tol), hits);
                return;
            }
            else if (!s.IsArc)
            {
                LineArc(s, u, tol, hits, false);
                return;
            }
            else if (!u.IsArc)
            {
                // Here s is the arc, so the line is passed first with swap set, which keeps the
                // output order as (t on s, t on u).
                LineArc(u, s, tol, hits, true);
                return;
            }
            ArcArc(s, u, tol, hits);
        }
        /// <summary>
        /// Endpoints of either segment that lie on the other segment.
        /// </summary>
        public static void Touches(Seg s, Seg u, double tol, List<(double, double)> hits)
        {
            AddIfOn(s, u, tol, hits, false);
            AddIfOn(u, s, tol, hits, true);
        }
        private static void AddIfOn(Seg s, Seg u, double tol, List<(double, double)> hits, bool swap)
        {
            // Each endpoint of u within tol of s yields s's nearest-point parameter plus 0 or 1 on
            // u; swap flips the pair so the first value belongs to Intersect's first segment.
            foreach (Vec2 p in new[] { u.A, u.B })
            {
                double t;
                if (s.DistanceTo(p, out t) <= tol)
                    hits.Add(swap ? (u.A.Equals(p) ? 0.0 : 1.0, t) : (t, u.A.Equals(p) ? 0.0 : 1.0));
            }
        }
        private static void LineLine(Seg s, Seg u, double tol, double near, List<(double, double)> hits)
        {
            Vec2 r = s.B - s.A;
            Vec2 q = u.B - u.A;
            double lr = r.Length;
            double lq = q.Length;
            // A zero-length line gives no hits, and this return also keeps NearCoincident from
            // dividing by a zero chord length.
            if (lr == 0 || lq == 0)
                return;
            double cross = r.Cross(q);
            Vec2 w = u.A - s.A;
            // Tested both ways because each call measures only the second segment's offsets
            // against the first one's chord and clips the overlap to that chord.
            if (NearCoincident(s, u, near) || NearCoincident(u, s, near))
            {
                AddIfOn(s, u, near, hits, false);
                AddIfOn(u, s, near, hits, true);
                return;                       // knife-edge gap (<= near): no real crossing
            }
            // cross equals lr·lq·sin(angle), so this relative test treats angles below about 1e-12
            // radians as parallel whatever the lengths.
            if (Math.Abs(cross) > 1e-12 * lr * lq)
            {
                double t = w.Cross(q) / cross;
                double f = w.Cross(r) / cross;
                // tol in parameter units: with lr = 10 and tol = 0.01, t may lie in -0.001..1.001
                // before Clamp pins it into 0..1.
                double bt = tol / lr;
                double bf = tol / lq;
                if (t >= -bt && t <= 1 + bt && f >= -bf && f <= 1 + bf)
                    hits.Add((Clamp(t), Clamp(f)));
            }
            else if (Math.Abs(w.Cross(r)) / lr <= tol)
            {            // collinear overlap
                // Parallel lines closer than tol report only the endpoints lying on the other
                // segment, not the shared interior.
                AddIfOn(s, u, tol, hits, false);
                AddIfOn(u, s, tol, hits, true);
            }
        }
        /// <summary>
        /// True when u runs along s's chord over more than near, with a gap that never exceeds near across that overlap.
        /// </summary>
        private static bool NearCoincident(Seg s, Seg u, double near)
        {
            Vec2 d = s.B - s.A;
            double l = d.Length;
            Vec2 n = d * (1.0 / l);
            // sa and sb are u's endpoint positions along s's unit chord direction; ha and hb are
            // their signed side offsets from that chord.
            double sa = (u.A - s.A).Dot(n);
            double sb = (u.B - s.A).Dot(n);
            double ha = n.Cross(u.A - s.A);
            double hb = n.Cross(u.B - s.A);
            // The offset changes linearly along u, so its largest value over the overlap is at lo
            // or hi; checking both ends covers the whole overlap.
            double H(double st) => ha + (hb - ha) * (st - sa) / (sb - sa);
            if (Math.Abs(sb - sa) <= 1e-15 * l)
                return false;                 // u is perpendicular to the chord
            // The overlap is clipped to s's own extent, 0..l along the chord.
            double lo = Math.Max(0, Math.Min(sa, sb));
            double hi = Math.Min(l, Math.Max(sa, sb));
            if (hi - lo <= near)
                return false;                 // fewer than two distinct positions
            return Math.Abs(H(lo)) <= near && Math.Abs(H(hi)) <= near;
        }
        private static void LineArc(Seg l, Seg a, double tol, List<(double, double)> hits, bool swap)
        {
            Vec2 c;
            double r;
            double a0;
            double sweep;
            a.Arc(out c, out r, out a0, out sweep);
            Vec2 d = l.B - l.A;
            Vec2 f0 = l.A - c;
            // Putting l.A + d·t into |p − c|² = r² gives A·t² + B·t + C = 0, whose roots are where
            // the line meets the full circle.
            double A = d.Dot(d);
            double B = 2 * f0.Dot(d);
            double C = f0.Dot(f0) - r * r;
            if (A == 0)
                return;
            double disc = B * B - 4 * A * C;
            double sq = Math.Sqrt(A);
            if (disc < 0)
            {
                // |f0 × d| / sqrt(A) is the center's distance to the infinite line; a miss by at
                // most tol is treated as a tangent at -B/(2A), the foot of the perpendicular.
                if (Math.Abs(f0.Cross(d)) / sq - r > tol)
                    return;
                disc = 0;
            }
            double s = Math.Sqrt(disc);
            double bt = tol / sq;
            foreach (double t in disc == 0 ? new[] { -B / (2 * A) } : new[] { (-B - s) / (2 * A), (-B + s) / (2 * A) })
            {
                if (t < -bt || t > 1 + bt)
                    continue;
                Vec2 p = l.A + d * t;
                double ang = Math.Atan2(p.Y - c.Y, p.X - c.X);
                double u = Seg.ArcParam(ang, a0, sweep);
                // bu is tol divided by the arc length r·|sweep|: with r = 5 and sweep = π/2 the
                // length is about 7.85 and the band about 0.0013.
                double bu = tol / (r * Math.Abs(sweep));
                if (u < -bu || u > 1 + bu)
                    continue;
                hits.Add(swap ? (Clamp(u), Clamp(t)) : (Clamp(t), Clamp(u)));
            }
        }
        private static void ArcArc(Seg s, Seg u, double tol, List<(double, double)> hits)
        {
            Vec2 c1;
            double rad1, sA0, sS;
            s.Arc(out c1, out rad1, out sA0, out sS);
            double rad2, sB0, sB;
            Vec2 k;
            u.Arc(out k, out rad2, out sB0, out sB);
            Vec2 e = k - c1;
            double d = e.Length;
            // Two arcs on the same circle within tol give only endpoint touches, never interior
            // crossings.
            if (d <= tol && Math.Abs(rad1 - rad2) <= tol)
            {
                AddIfOn(s, u, tol, hits, false);
                AddIfOn(u, s, tol, hits, true);
                return;                      // coincident arcs: endpoints already covered
            }
            // Rejects concentric circles of different radius, circles too far apart, and one
            // circle nested inside the other, with tol slack on both bounds.
            if (d == 0 || d > rad1 + rad2 + tol || d < Math.Abs(rad1 - rad2) - tol)
                return;
            // x is the distance from c1 along e to the common chord and h is half its length; with
            // both radii 5 and d = 6, x = 3 and h = 4. A slightly negative h2 from near-tangency
            // becomes h = 0.
            double x = (rad1 * rad1 - rad2 * rad2 + d * d) / (2 * d);
            double h2 = rad1 * rad1 - x * x;
            double h = h2 > 0 ? Math.Sqrt(h2) : 0.0;
            Vec2 base_ = c1 + e * (x / d);
            Vec2 perp = new Vec2(-e.Y / d, e.X / d);
            // A near-zero h merges the two points, so a tangent contact is reported once.
            Vec2[] pts = h > tol * 1e-3 ? new[] { base_ + perp * h, base_ - perp * h } : new[] { base_ };
            double bdA = tol / (rad1 * Math.Abs(sS));
            double bdB = tol / (rad2 * Math.Abs(sB));
            foreach (Vec2 p in pts)
            {
                double ta = Seg.ArcParam(Math.Atan2(p.Y - c1.Y, p.X - c1.X), sA0, sS);
                double tb = Seg.ArcParam(Math.Atan2(p.Y - k.Y, p.X - k.X), sB0, sB);
                if (ta < -bdA || ta > 1 + bdA || tb < -bdB || tb > 1 + bdB)
                    continue;
                hits.Add((Clamp(ta), Clamp(tb)));
            }
        }
        /// <summary>
        /// Nearest forward intersection of ray dir from p with s, distance k ahead and t along s, false on miss.
        /// </summary>
        public static bool Ray(Vec2 p, Vec2 dir, Seg s, out double k, out double t)
        {
            k = double.MaxValue;
            t = 0;
            bool found = false;
            if (!s.IsArc)
            {
                Vec2 e = s.B - s.A;
                double den = dir.Cross(e);
                // A ray parallel to the line gets no hit, even when it runs along the segment.
                if (Math.Abs(den) < 1e-15)
                    return false;
                Vec2 w = s.A - p;
                // Solves p + k·dir = A + t·e with cross products. k must be strictly positive, so
                // a ray starting on the segment does not hit it, and t has no tolerance band.
                double kk = w.Cross(e) / den;
                double tt = w.Cross(dir) / den;
                if (kk > 0 && tt >= 0 && tt <= 1)
                {
                    k = kk;
                    t = tt;
                    found = true;
                }
                return found;
            }
            Vec2 c;
            double r;
            double a0;
            double sweep;
            s.Arc(out c, out r, out a0, out sweep);
            Vec2 f = p - c;
            // The quadratic uses a leading coefficient of one, which matches the circle equation
            // only when dir has unit length; k is then the distance along the ray.
            double b = 2 * f.Dot(dir);
            double cc = f.Dot(f) - r * r;
            double disc = b * b - 4 * cc;
            if (disc < 0)
                return false;
            double sq = Math.Sqrt(disc);
            foreach (double kk in new[] { (-b - sq) / 2, (-b + sq) / 2 })
            {
                // Roots come in ascending order and k starts at MaxValue, so once the near root is
                // accepted the far one is skipped; a near root off the arc still lets the far root
                // through.
                if (kk <= 0 || kk >= k)
                    continue;
                Vec2 pt = p + dir * kk;
                double ang = Math.Atan2(pt.Y - c.Y, pt.X - c.X);
                double tt = Seg.ArcParam(ang, a0, sweep);
                if (tt < 0 || tt > 1)
                    continue;
                k = kk;
                t = tt;
                found = true;
            }
            return found;
        }
        /// <summary>
        /// Every forward ray hit as (k,t) pairs.
        /// </summary>
        public static void RayAll(Vec2 p, Vec2 dir, Seg s, List<(double, double)> hits)
        {
            // A line yields at most one hit, so it reuses Ray.
            if (!s.IsArc)
            {
                double k;
                double t;
                if (Ray(p, dir, s, out k, out t))
                    hits.Add((k, t));
                return;
            }
            Vec2 c;
            double r;
            double a0;
            double sweep;
            s.Arc(out c, out r, out a0, out sweep);
            Vec2 f = p - c;
            double b = 2 * f.Dot(dir);
            double cc = f.Dot(f) - r * r;
            double disc = b * b - 4 * cc;
            if (disc < 0)
                return;
            double sq = Math.Sqrt(disc);
            // Both forward roots inside the sweep are kept, nearer first, so a ray crossing an arc
            // twice yields two hits.
            foreach (double k in new[] { (-b - sq) / 2, (-b + sq) / 2 })
            {
                if (k <= 0)
                    continue;
                Vec2 pt = p + dir * k;
                double ang = Math.Atan2(pt.Y - c.Y, pt.X - c.X);
                double t = Seg.ArcParam(ang, a0, sweep);
                if (t >= 0 && t <= 1)
                    hits.Add((k, t));
            }
        }
        private static double Clamp(double t)
        {
            // The tolerance bands let parameters fall slightly outside 0..1, and this pins them
            // back to the segment's endpoints.
            return t < 0 ? 0 : t > 1 ? 1 : t;
        }
    }
}
