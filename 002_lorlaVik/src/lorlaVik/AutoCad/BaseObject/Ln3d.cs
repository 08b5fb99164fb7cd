/*
 * Represents a straight segment by its two end points on top of Cv3d, keeping MidPoint and the
 * two-point Coordinates list in step when the segment is built or moved. Every intersection query
 * goes through the point-level CrossP and Cross extensions on StartPoint, where the Intersect mode
 * decides whether either segment is extended. The list, extents and curve overloads first reduce
 * their inputs to Ln3d segments. Other helpers sample points along the segment, measure distances,
 * project points onto its line, and write it into the working drawing as a Line.
 */
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.BaseObject;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObject 
{
    public class Ln3d : Cv3d
    {
        /// <summary>
        /// The unit direction from StartPoint to EndPoint, not a vector perpendicular to the
        /// segment.
        /// </summary>
        public Vector3d Normal { get { return StartPoint.GetVectorTo(EndPoint).GetNormal(); }}
        /// <summary>
        /// Length and MidPoint are computed once here from p1 and p2.
        /// </summary>
        public Ln3d(Point3d p1, Point3d p2)
        {
            StartPoint = p1;
            EndPoint = p2;
            MidPoint = p1.MidPointTo(p2);
            Length = StartPoint.DistanceTo(EndPoint);
            Coordinates = new List<Point3d> { StartPoint, EndPoint };
        }

        /// <summary>
        /// Steps from StartPoint by Length / n and appends EndPoint when the last step stops more
        /// than a tenth of a step short of it. For example, Length 10 and n 4 give steps of 2.5 and
        /// points at 0, 2.5, 5, 7.5 and 10, five in all, because the next step at 12.5 exceeds the
        /// 10.25 limit. A zero-length segment, or n below 2, returns just the two end points.
        /// </summary>
        public List<Point3d> GetSamplePoints(int n)
        {
            var pts = new List<Point3d>();
            if (StartPoint.DistanceTo(EndPoint).Eq(0) || n < 2)
            {
                pts = new List<Point3d>() { StartPoint, EndPoint };
            }
            else
            {
                var leng = Length / n;
                var v3d = StartPoint.GetVectorTo(EndPoint).GetNormal() * leng;
                int k = 0;
                var pt = StartPoint;
                pts.Add(pt);
                // The 0.1 * leng slack lets the final step land on EndPoint despite rounding, so
                // EndPoint is not added a second time.
                while ((pt + v3d).DistanceTo(StartPoint) < Length + 0.1 * leng)
                {
                    pt = pt + v3d;
                    pts.Add(pt);
                    k++;
                }
                if (pts.Last().DistanceTo(EndPoint) > 0.1 * leng) pts.Add(EndPoint);
            }

            return pts;
        }

        /// <summary>
        /// 兩線段相交。
        /// </summary>
        /// <param name="thatl3d">另一線段</param>
        /// <param name="pt">交點</param>
        /// <param name="tp">延伸方式</param>
        /// <returns>是否相交</returns>
        public bool CrossP(Ln3d thatl3d, out Point3d pt, Intersect tp = Intersect.OnBothOperands)
        {
            // With the default OnBothOperands, the crossing must lie within both segments.
            return StartPoint.CrossP(EndPoint, thatl3d.StartPoint, thatl3d.EndPoint, out pt, tp);
        }

        /// <summary>
        /// 兩線段是否相交。
        /// </summary>
        public bool CrossP(Ln3d thatl3d, Intersect tp)
        {
            return StartPoint.CrossP(EndPoint, thatl3d.StartPoint, thatl3d.EndPoint, tp);
        }

        /// <summary>
        /// 兩線段交點。
        /// </summary>
        public Point3d Cross(Ln3d thatl3d, Intersect tp)
        {
            return StartPoint.Cross(EndPoint, thatl3d.StartPoint, thatl3d.EndPoint, tp);
        }

        public List<Point3d> Cross(List<Ln3d> thatl3d, Intersect tp)
        {
            var p3ds = new List<Point3d>();
            foreach (var l3d in thatl3d)
            {
                if (CrossP(l3d, out Point3d pt, tp))
                {
                    p3ds.Add(pt);
                }
            }
            return p3ds;
        }


        /// <summary>
        /// 回傳與線段同方向的交點，距起點越近越前面
        /// </summary>
        /// <param name="tolerance_Percent">方向誤差</param>
        public List<Point3d> CrossEndDirection(List<Ln3d> thatl3d, Intersect tp, double tolerance_Percent = 0.01)
        {
            // Keeps only crossings whose direction from StartPoint matches the segment's direction
            // within tolerance_Percent, which drops points behind StartPoint. The rest are sorted
            // by 2D distance from StartPoint.
            return Cross(thatl3d, tp).Where(x => StartPoint.GetVectorTo(x).IsSameTo(StartPoint.GetVectorTo(EndPoint), tolerance_Percent)).OrderBy(x => x.Dist2d(StartPoint)).ToList();
        }


        /// <summary>
        /// 回傳與線段反方向的交點，距終點越近越前面
        /// </summary>
        /// <param name="tolerance_Percent">方向誤差</param>
        public List<Point3d> CrossStartDirection(List<Ln3d> thatl3d, Intersect tp, double tolerance_Percent = 0.01)
        {
            // Mirror of CrossEndDirection: it keeps points lying from EndPoint toward StartPoint
            // or beyond, nearest to EndPoint first.
            return Cross(thatl3d, tp).Where(x => EndPoint.GetVectorTo(x).IsSameTo(EndPoint.GetVectorTo(StartPoint), tolerance_Percent)).OrderBy(x => x.Dist2d(EndPoint)).ToList();
        }



        public List<Point3d> Cross(Extents3d e3d, Intersect tp)
        {
            // Converts the extents to segments with ToLn3dList and collects every crossing with
            // them.
            return Cross(e3d.ToLn3dList(), tp);
        }


        public List<Point3d> Cross(List<Extents3d> e3d, Intersect tp)
        {
            var p3ds = new List<Point3d>();
            foreach (var item in e3d)
            {
                p3ds.Add(Cross(item, tp));
            }
            return p3ds;
        }

        /// <summary>
        /// 是否與任一線段相交。
        /// </summary>
        public bool CrossP(List<Ln3d> thatl3d, Intersect tp)
        {
            // Stops at the first segment that crosses.
            return thatl3d.Any(x => StartPoint.CrossP(EndPoint, x.StartPoint, x.EndPoint, tp));
        }

        public bool CrossP(IEnumerable<Ln3d> thatl3d, Intersect tp)
        {
            return thatl3d.Any(x => StartPoint.CrossP(EndPoint, x.StartPoint, x.EndPoint, tp));
        }

        public double Dist2d(Point3d pt)
        {
            var dist = double.MaxValue;
            // When the point-to-segment helper reports failure, the result stays double.MaxValue.
            if (pt.Dist2d(StartPoint, EndPoint, out double d))
            {
                dist = Math.Min(dist, d);
            }
            return dist;
        }

        public override string ToString()
        {
            return StartPoint.ToString() + " " + EndPoint.ToString();
        }

        public ObjectId ToDatabase()
        {
            var oId = ObjectId.Null;
            var doc = HostApplicationServices.WorkingDatabase;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                // Opens the current space of the working database for write, skipping erased
                // records and forcing the open even on a locked layer. The new Line uses the
                // segment's end points unchanged.
                var record = tr.GetObject(doc.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
                var ent = new Line(StartPoint, EndPoint);
                oId = record.AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
                tr.Commit();
            }
            return oId;
        }

        public void Move(Matrix3d m3d)
        {
            StartPoint = StartPoint.TransformBy(m3d);
            EndPoint = EndPoint.TransformBy(m3d);
            MidPoint = MidPoint.TransformBy(m3d);
            // Coordinates is rebuilt so the two-point list matches the moved ends.
            Coordinates = new List<Point3d> { StartPoint, EndPoint };
        }

        public void Move(double x = 0, double y = 0, double z = 0)
        {
            Move(new Vector3d(x, y, z));
        }

        public void Move(Vector3d v3d)
        {
            StartPoint = StartPoint + v3d;
            EndPoint = EndPoint + v3d;
            MidPoint = MidPoint + v3d;
            Coordinates = new List<Point3d> { StartPoint, EndPoint };
        }

        public Ln3d Clone()
        {
            return new Ln3d(StartPoint, EndPoint);
        }

        public Ln3d Clone(Vector3d v3d)
        {
            return new Ln3d(StartPoint.Move(v3d), EndPoint.Move(v3d));
        }


        public List<Point3d> Cross(Curve pline, Intersect tp = Intersect.OnBothOperands)
        {
            // Each sub-curve from Explode becomes the straight chord between its start and end, so
            // an arc is tested as its chord, not along its bulge.
            return Cross(pline.Explode<Curve>().Select(c => new Ln3d(c.StartPoint, c.EndPoint)).ToList(), tp);
        }

        public bool CrossP(Curve pline, Intersect tp = Intersect.OnBothOperands)
        {
            return CrossP(pline.Explode<Curve>().Select(c => new Ln3d(c.StartPoint, c.EndPoint)).ToList(), tp);
        }

        /// <summary>
        /// 向量垂直線與此線段交與點。
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public Point3d Project(Point3d pt)
        {
            // Builds a line through pt along the segment direction turned by π/2, then intersects
            // it with this segment extended both ways. The result is the foot of the
            // perpendicular, even when that foot falls outside the segment.
            var l = new Ln3d(pt, pt + StartPoint.GetVectorTo(EndPoint).RotateBy(Math.PI / 2.0));
            return Cross(l, Intersect.ExtendBoth);
        }

        /// <summary>
        /// 回傳pt到最鄰近的線上點之距離。
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public double MinDist(Point3d pt)
        {
            // Because Project extends the segment, this measures to the infinite line. For a point
            // beyond an end, the result can be less than the distance to the nearest end point.
            return Project(pt).DistanceTo(pt);
        }



    }
}
