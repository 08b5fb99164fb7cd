using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Determine if two finite line segments p-p2, q-q2 intersect.
    /// </summary>
    public static class Intersect2dExtension
    {
        /// <summary>
        /// Calts the perpendicualar distance of a point to an edge
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="p1">start edge</param>
        /// <param name="p2">end edge</param>
        /// <param name="outval">distance</param>
        /// <returns>if a subpoint was found</returns>
        public static bool Dist2d(this Point3d pt, Point3d p1, Point3d p2, out double outval)
        {
            // Dist2d and Project2d only succeed when the foot of the perpendicular lies within
            // p1-p2, endpoints included.
            bool fl = Project2d(pt, p1, p2, out Point3d outpt);
            if (fl)
            {
                outval = outpt.Dist2d(pt);
                return fl;
            }

            // A zero distance is also a real result when pt lies on the segment, so callers must
            // check the returned flag, not outval.
            outval = 0;
            return fl;
        }
        /// <summary>
        /// finds the sub-point to that edge
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="p1">start edge</param>
        /// <param name="p2">end edge</param>
        /// <param name="outpt">subPoint</param>
        /// <returns>if a subpoint was found</returns>
        public static bool Project2d(this Point3d pt, Point3d p1, Point3d p2, out Point3d outpt)
        {
            // The foot point can never be farther from pt than either endpoint, so a half-length
            // of 5 times the larger endpoint distance always reaches the segment's line. Example:
            // distances 3 and 4 give a half-length of 20 and a 40-unit probe.
            var dist = 5 * Math.Max(pt.DistanceTo(p1), pt.DistanceTo(p2));
            // p3 and p4 lie dist away from pt on opposite sides, a quarter turn from the p1-p2
            // angle, so the probe p3-p4 is centred on pt.
            var p3 = pt.Polar(p1.GetAngleTo(p2) + Math.PI / 2, dist);
            var p4 = pt.Polar(p1.GetAngleTo(p2) - Math.PI / 2, dist);
            // Both operands must be hit, so a foot beyond either end of p1-p2 returns false.
            return CrossP(p3, p4, p1, p2, out outpt);
        }
        /// <summary>
        /// Calculates the crosssection between two linesegments defined by their end- and startpoints
        /// </summary>
        /// <param name="p">Startpoint of the first linesegment</param>
        /// <param name="p2">Endpoint of the first linesegment</param>
        /// <param name="q">Startpoint of the second linesegment</param>
        /// <param name="q2">Endpoint of the second linesegment</param>
        /// <param name="tp">Special cutting indicator</param>
        /// <returns>Crosssection</returns>
        public static Point3d Cross(this Point3d p, Point3d p2, Point3d q, Point3d q2,
            Intersect tp = Intersect.OnBothOperands)
        {
            // The success flag is dropped; when the segments miss, the result comes from the
            // default vector, so use CrossP wherever a miss must be detected.
            CrossP(p, p2, q, q2, out Point3d vOut, tp);
            return vOut;
        }

        /// <summary>
        /// Calculates if two linesegments crosses in their interior
        /// </summary>
        /// <param name="p">Startpoint of the first linesegment</param>
        /// <param name="p2">Endpoint of the first linesegment</param>
        /// <param name="q">Startpoint of the second linesegment</param>
        /// <param name="q2">Endpoint of the second linesegment</param>
        /// <param name="tp">Intersect/cutting mode indicator</param>
        /// <param name="considerCollinearOverlapAsIntersect">If true then overlapping collinear linesegments are recognized as intersecting</param>
        /// <returns>If two linesegments are crossing in the specified cutting mode</returns>
        public static bool CrossP(this Point3d p, Point3d p2, Point3d q, Point3d q2,
            Intersect tp = Intersect.OnBothOperands, bool considerCollinearOverlapAsIntersect = false)
        {
            // Same test as below, with the crossing point discarded.
            return CrossP(p, p2, q, q2, out Point3d pOut, tp, considerCollinearOverlapAsIntersect);
        }

        /// <summary>
        /// Calculates if two linesegments crosses in their interior
        /// </summary>
        /// <param name="p">Startpoint of the first linesegment</param>
        /// <param name="p2">Endpoint of the first linesegment</param>
        /// <param name="q">Startpoint of the second linesegment</param>
        /// <param name="q2">Endpoint of the second linesegment</param>
        /// <param name="intersection">Point where the linesegments cross (only valid if the linesegments cross)</param>
        /// <param name="tp">Cutting mode indicator</param>
        /// <param name="considerCollinearOverlapAsIntersect">If true then overlapping collinear linesegments are recognized as intersecting</param>
        /// <returns>If two linesegments are crossing in the specified cutting mode</returns>
        public static bool CrossP(this Point3d p, Point3d p2, Point3d q, Point3d q2, out Point3d intersection,
            Intersect tp = Intersect.OnBothOperands, bool considerCollinearOverlapAsIntersect = false)
        {
            // Only X and Y take part; Z is ignored on input and the result always has Z = 0.
            bool isct = Intersect2dExtension.LineSegementsIntersect(p.ToVector(), p2.ToVector(), q.ToVector(),
                q2.ToVector(), out Vector vintersection, tp, considerCollinearOverlapAsIntersect);
            intersection = vintersection.ToPoint3d();
            return isct;
        }

        /// <summary>
        /// Check if two vectorLists touch each other
        /// </summary>
        /// <param name="lsA">the first line</param>
        /// <param name="lsB">the second line</param>
        /// <returns>if they intersect</returns>
        static bool IntersVector(List<VectorLine> lsA, List<VectorLine> lsB)
        {
            // Every pair is tested with both segments bounded and collinear overlap not counted.
            // It stops at the first crossing pair, and an empty list gives false.
            foreach (var vA in lsA)
                foreach (var vB in lsB)
                    if (LineSegementsIntersect(vA.Start, vA.End, vB.Start, vB.End, out Vector iversec))
                        return true;
            return false;
        }

        /// <summary>
        /// Converts a Point3d into a Vector (only the X and Y coordinates are valid)
        /// </summary>
        /// <param name="p">Point3d that should be converted</param>
        /// <returns>a point3ds x and y values</returns>
        public static Vector ToVector(this Point3d p) => new Vector(p.X, p.Y);

        /// <summary>
        /// Converts a Vector into a Point3d
        /// </summary>
        /// <param name="p">Vector to convert</param>
        /// <returns>a point </returns>
        public static Point3d ToPoint3d(this Vector p) => new Point3d(p.X, p.Y, 0);

        #region Overloads

        /// <summary>
        /// Calculates the crosssection between two linesegments defined by their end- and startpoints
        /// </summary>
        /// <param name="p">Startposition of the first linesegment</param>
        /// <param name="p2">Endposition of the first linesegment</param>
        /// <param name="q">Startposition of the second linesegment</param>
        /// <param name="q2">Endposition of the second linesegment</param>
        /// <param name="intersection">Cutposition between the two given lines</param>
        /// <param name="tp">Special cutting indicator</param>
        /// <param name="considerCollinearOverlapAsIntersect">If true then overlapping collinear linesegments are recognized as intersecting</param>
        /// <returns></returns>
        static bool LineSegementsIntersect(Vector p
            , Vector p2
            , Vector q
            , Vector q2
            , out Vector intersection
            , Intersect tp = Intersect.OnBothOperands
            , bool considerCollinearOverlapAsIntersect = false)
        {
            // Set before any early return so the out value is defined on every path. It keeps this
            // default for misses and for collinear overlaps.
            intersection = new Vector();

            // With r and s as direction vectors, points are p + t r and q + u s, where t and u run
            // from 0 to 1 over each segment.
            Vector r = p2 - p;
            Vector s = q2 - q;

            double rxs = r.Cross(s);
            double qpxr = (q - p).Cross(r);

            // If r x s = 0 and (q - p) x r = 0, then the two lines are collinear.
            if (rxs.IsZero() && qpxr.IsZero())
            {
                // 1. If either  0 <= (q - p) * r <= r * r or 0 <= (p - q) * s <= * s
                // then the two lines are overlapping,
                if (considerCollinearOverlapAsIntersect)
                    if ((0f <= (q - p) * r && (q - p) * r <= r * r) || (0 <= (p - q) * s && (p - q) * s <= s * s))
                        return true;

                // 2. If neither 0 <= (q - p) * r = r * r nor 0 <= (p - q) * s <= s * s
                // then the two lines are collinear but disjoint.
                // No need to implement this expression, as it follows from the expression above.
                return false;
            }

            // 3. If r x s = 0 and (q - p) x r != 0, then the two lines are parallel and non-intersecting.
            if (rxs.IsZero() && !qpxr.IsZero())
                return false;

            // t = (q - p) x s / (r x s)
            double t = (q - p).Cross(s) / rxs;

            // u = (q - p) x r / (r x s)

            double u = (q - p).Cross(r) / rxs;

            // Bounds are inclusive, so segments that only touch at an endpoint count as
            // intersecting.
            bool flag = true;

            // ExtendBoth treats both as infinite lines. ExtendThis bounds only the second segment
            // (u) and ExtendArgument only the first (t).
            if (tp == Intersect.OnBothOperands)
                flag = 0f <= t && t <= 1f && 0f <= u && u <= 1f;
            else if (tp == Intersect.ExtendBoth)
                flag = true;
            else if (tp == Intersect.ExtendThis)
                flag = 0f <= u && u <= 1f;
            else
                flag = 0f <= t && t <= 1f;

            // 4. If r x s != 0 and 0 <= t <= 1 and 0 <= u <= 1
            // the two line segments meet at the point p + t r = q + u s.
            // In addition, the point of intersection r can be found by
            // r = p + t r

            if (!rxs.IsZero() & flag)
            {
                // Example: p=(0,0), p2=(2,0), q=(1,-1), q2=(1,1) give r=(2,0), s=(0,2), rxs=4,
                // t=2/4=0.5 and a crossing at (1,0).
                intersection = p + t * r;
                return true;
            }

            // 5. Otherwise, the two line segments are not parallel but do not intersect.
            return false;
        }

        #endregion
    }


}
