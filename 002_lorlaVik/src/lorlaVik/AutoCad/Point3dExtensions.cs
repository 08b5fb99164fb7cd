/*
 * Static extension methods for ZwCAD geometry, covering 3D point arithmetic, transforms, proximity
 * tests, text formatting and parsing of point lists and entities. Most transforms build a Matrix3d
 * and apply it with TransformBy, while the simple offsets add coordinates directly. Many helpers
 * call each other: formatting goes through Princ and ToXY, distance sums and equality go through
 * Dist2d or DistanceTo, and directional offsets go through Polar and GetAngleTo. The methods hold
 * no state; ToWCS, ToUCS and GetPointList read the active document or the working database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class Point3dExtensions
    {
        /// <summary>
        /// 在x,y,z坐标方向分别移动x,y,z
        /// </summary>
        /// <param name="p"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static Point3d Move(this Point3d p, double x = 0, double y = 0, double z = 0)
        {
            return new Point3d(p.X + x, p.Y + y, p.Z + z);
        }

        /// <summary>
        /// Replaces the X coordinate and keeps Y and Z, so the default gives the projection onto
        /// the YZ plane at X = 0.
        /// </summary>
        public static Point3d FixX(this Point3d p, double x = 0) =>
            new Point3d(x, p.Y, p.Z);


        public static Point3d FixY(this Point3d p, double y = 0) =>
            new Point3d(p.X, y, p.Z);

        public static Point3d Move(this Point3d p, Vector3d v3d) => p + v3d;

        /// <summary>
        /// Treats p1's coordinates as an offset, so (1,2,3).Move((4,5,6)) gives (5,7,9).
        /// </summary>
        public static Point3d Move(this Point3d p, Point3d p1) => new Point3d(p.X + p1.X, p.Y + p1.Y, p.Z + p1.Z);

        /// <summary>
        /// 从p1移动到p2
        /// </summary>
        /// <param name="p"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Point3d Move(this Point3d p, Point3d p1, Point3d p2) => p.TransformBy(Matrix3d.Displacement(p1.GetVectorTo(p2)));

        /// <summary>
        /// 两点形成的线进行镜像
        /// </summary>
        /// <param name="p"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Point3d Mirroring(this Point3d p, Point3d p1, Point3d p2) => p.TransformBy(Matrix3d.Mirroring(new Line3d(p1, p2)));

        public static Point3d Mirroring(this Point3d p, Point3d pcenter) => p.TransformBy(Matrix3d.Mirroring(pcenter));
        /// <summary>
        /// Reflects across the vertical line X = x in the XY plane, so only X changes: with x = 1,
        /// (3,5,0) becomes (-1,5,0); the 10000 only fixes a second point on that line.
        /// </summary>
        public static Point3d MirroringX(this Point3d p, double x) =>
            p.TransformBy(Matrix3d.Mirroring(new Line3d(new Point3d(x, 0, 0), new Point3d(x, 10000, 0))));

        /// <summary>
        /// Reflects across the horizontal line Y = y, so only Y changes: with y = 2, (4,5,0)
        /// becomes (4,-1,0).
        /// </summary>
        public static Point3d MirroringY(this Point3d p, double y) =>
            p.TransformBy(Matrix3d.Mirroring(new Line3d(new Point3d(0, y, 0), new Point3d(10000, y, 0))));

        /// <summary>
        /// 绕center点旋转
        /// </summary>
        /// <param name="p"></param>
        /// <param name="center"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Point3d Rotate(this Point3d p, Point3d center, double angle) => p.TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, center));

        /// <summary>
        /// Scales the point's distance from center by scale, so 2 doubles it and 0 collapses the
        /// point onto center.
        /// </summary>
        public static Point3d Scale(this Point3d p, Point3d center, double scale) => p.TransformBy(Matrix3d.Scaling(scale, center));

        /// <summary>
        /// ext是否在p1和p2之间，在指定误差范围内
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool Inside(this Point3d ext, Point3d p1, Point3d p2, double checkvalue = 0.000001) =>
            (ext.DistanceTo(p1) + ext.DistanceTo(p2)).Eq(p1.DistanceTo(p2), checkvalue);
        /// <summary>
        /// Uses a strict less-than test on 3D distance, so a point exactly tol away does not count
        /// as present.
        /// </summary>
        public static bool Any(this List<Point3d> pts, Point3d pt,double tol) =>
            pts.Any(x => x.DistanceTo(pt) < tol);

        public static bool Contains(this IEnumerable<Point3d> pts, Point3d pt, double tol) =>
            pts.Any(x => x.DistanceTo(pt) < tol);

        /// <summary>
        /// 点列表平移一个范围，返回一个新的点列表
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="v3d"></param>
        /// <returns></returns>
        public static List<Point3d> Clone(this IEnumerable<Point3d> pts, Vector3d v3d) =>
            pts.Select(x => x.Move(v3d)).ToList();
        public static List<Point3d> Clone(this IEnumerable<Point3d> pts, double x = 0, double y = 0, double z = 0) =>
            pts.Select(x1 => x1.Move(new Vector3d(x, y, z))).ToList();
        /// <summary>
        /// Writes only X and Y, then each extra point in the same form after a space, for example
        /// "1,2 3,4"; a null or empty params array adds nothing.
        /// </summary>
        public static string Princ(this Point3d pt, params Point3d[] pts) => $"{pt.X},{pt.Y}" + (
                     pts == null || pts.Length == 0 ? "" :
                        $" {pts.ToString(" ", x => x.Princ())}");


        public static string Princ(this IEnumerable<Point3d> pts) =>
            pts.ToString(" ", x => x.Princ());

        /// <summary>
        /// Writes the minimum corner then the maximum corner as "minX,minY maxX,maxY".
        /// </summary>
        public static string Princ(this Extents3d ext) => ext.MinPoint.Princ(ext.MaxPoint);

        public static string Princ(this Point2d pt, params Point2d[] pts) => $"{pt.X},{pt.Y}" + (
            pts == null || pts.Length == 0 ? "" :
               $" {pts.ToString(" ", x => x.Princ())}");



        /// <summary>
        /// Passes each component through Sysvar.Luprec with -1 before joining them; Z is dropped.
        /// </summary>
        public static string ToXY(this Vector3d pt) => $"{Sysvar.Luprec(pt.X, -1)},{Sysvar.Luprec(pt.Y, -1)}";
         

        /// <summary>
        /// Unlike Princ on an enumerable, this also takes a leading point, and the extras are
        /// written through Princ, so the output is XY only.
        /// </summary>
        public static string ToXY(this Point3d pt, params Point3d[] pts) => $"{pt.X},{pt.Y}" + (
                    pts == null || pts.Length == 0 ? "" :
                       $" {pts.ToString(" ", x => x.Princ())}");
        public static string ToXYZ(this Point3d pt, params Point3d[] pts) => $"{pt.X},{pt.Y},{pt.Z}" + (
            pts == null || pts.Length == 0 ? "" :
               $" {pts.ToXYZ()}");

        /// <summary>
        /// The collection is turned into a list and written through Princ, giving space-separated
        /// "X,Y" pairs.
        /// </summary>
        public static string ToXY(this Point3dCollection pts) => pts.ToList().ToString(" ", x => x.Princ());
        public static string ToXY(this IEnumerable<Point3d> pts) => pts.ToString(" ", x => $"{x.X},{x.Y}");
        public static string ToXYZ(this IEnumerable<Point3d> pts) => pts.ToString(" ", x => $"{x.X},{x.Y},{x.Z}");

        /// <summary>
        /// Passes true as the z flag, so a Line is written with three coordinates per end; every
        /// other entity type is written exactly as ToXY does.
        /// </summary>
        public static string ToXYZ(this Entity ent) => ToXY(ent, true);

        /// <summary>
        /// Builds "TypeName: details". Line, Circle and Arc are tested before the general Curve
        /// branch because they are Curves too; moving that branch up would hide their radius and
        /// own formats. Unlisted types get only the type name, and null or any exception gives an
        /// empty string.
        /// </summary>
        public static string ToXY(this Entity ent, bool z = false)
        {
            try
            {
                if (ent != null)
                {
                    var rst = ent.GetType().Name + ": ";
                    if (ent is Line line)
                    {

                        rst += z ? line.XYZ(3, " ") : line.XY(3, " ");
                    }
                    else if (ent is Circle circle)
                    {
                        rst += circle.Center.ToXY() + " Radius=" + circle.Radius;
                    }
                    else if (ent is Arc arc)
                    {
                        rst += arc.StartPoint.ToXY(arc.MidPoint(), arc.EndPoint) + " Radius=" + arc.Radius;
                    }
                    else if (ent is Curve cur)
                    {
                        rst += cur.StartPoint.ToXY(cur.MidPoint(), cur.EndPoint);
                    }
                    else if (ent is BlockReference br)
                    {
                        rst += br.RealName() + " " + br.Position.ToXY();
                    }
                    else if (ent is DBText dbt)
                    {
                        rst += $"TextString={dbt.TextString} Height={dbt.Height} BasePoint=" + dbt.BasePoint().ToXY();
                    }
                    else if (ent is MText mt)
                    {
                        rst += mt.Text + " " + mt.BasePoint().ToXY();
                    }
                    return rst;
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// A call with only the entity binds here, because C# prefers the candidate that needs no
        /// default argument; the bool overload is reached through ToXYZ or an explicit flag. The
        /// branches match the bool overload with z taken as false.
        /// </summary>
        public static string ToXY(this Entity ent)
        {
            try
            {
                if (ent != null)
                {
                    var rst = ent.GetType().Name + ": ";
                    if (ent is Line line)
                    {
                        rst += line.XY(3, " ");
                    }
                    else if (ent is Circle circle)
                    {
                        rst += circle.Center.ToXY() + " Radius=" + circle.Radius;
                    }
                    else if (ent is Arc arc)
                    {
                        rst += arc.StartPoint.ToXY(arc.MidPoint(), arc.EndPoint) + " Radius=" + arc.Radius;
                    }
                    else if (ent is Curve cur)
                    {
                        rst += cur.StartPoint.ToXY(cur.MidPoint(), cur.EndPoint);
                    }
                    else if (ent is BlockReference br)
                    {
                        rst += br.RealName() + " " + br.Position.ToXY();
                    }
                    else if (ent is DBText dbt)
                    {
                        rst += $"TextString={dbt.TextString} Height={dbt.Height} BasePoint=" + dbt.BasePoint().ToXY();
                    }
                    else if (ent is MText mt)
                    {
                        rst += mt.Text + " " + mt.BasePoint().ToXY();
                    }
                    return rst;
                }
            }
            catch { }
            return "";
        }
        public static string Princ(this IEnumerable<Point2d> pts) =>
            pts.ToString(" ", x => x.Princ());

        public static string Princ(this Extents2d ext) => ext.MinPoint.Princ(ext.MaxPoint);

        /// <summary>
        /// Averages each axis separately; an empty sequence throws, since Enumerable.Average has no
        /// value to return.
        /// </summary>
        public static Point3d AveragePoint(this IEnumerable<Point3d> pts)
        {
            return new Point3d(pts.Select(x => x.X).Average(), pts.Select(x => x.Y).Average(), pts.Select(x => x.Z).Average());
        }

        /// <summary>
        /// 点集的总长度
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static double TotalLength(this List<Point3d> pts)
        {
            var len = 0.0;
            if (pts.Count > 1)
            {
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    len += Dist2d(pts[i], pts[i + 1]);
                }
            }
            return len;
        }
        public static List<List<Point3d>> RemoveInside1(this List<List<Point3d>> _ptss)
        {
            return new List<List<Point3d>>();
        }

        /// <summary>
        /// True when every point of thatpts passes Inside against pts as a collection; an empty
        /// thatpts gives true.
        /// </summary>
        public static bool Contains(this List<Point3d> pts, object p, List<Point3d> thatpts) =>
            !thatpts.Any(x => !x.Inside(pts.ToCollection()));

        /// <summary>
        /// Takes the Z part of the cross product of a→b and a→check; positive means check is left
        /// of the directed line. For a=(0,0), b=(1,0), check=(0,1) the value is 1, so true; points
        /// on the line give 0, so false.
        /// </summary>
        public static bool IsLeft(this Point3d check, Point3d a, Point3d b) =>
            ((b.X - a.X) * (check.Y - a.Y) - (b.Y - a.Y) * (check.X - a.X)) > 0;

        public static void Add(this Point3dCollection pts, double x = 0, double y = 0, double z = 0)
        {
            pts.Add(new Point3d(x, y, z));
        }

        /// <summary>
        /// Fewer than two points cannot form a path, so the answer defaults to true, as it does
        /// when no polyline is built.
        /// </summary>
        public static bool IsOnLeftSide(this Point3d p, List<Point3d> pts)
        {
            if (pts.Count < 2) return true;
            Polyline pl = pts.FromVertexs(false);
            return pl == null || p.IsOnLeftSide(pl);
        }
        public static bool IsOnLeftSide(this Point3d p, Point3dCollection pts)
        {
            if (pts.Count < 2) return true;
            Polyline pl = pts.FromVertexs();
            return pl == null || p.IsOnLeftSide(pl);
        }
        /// <summary>
        /// Finds the nearest point on the curve, then places two probes one unit away at the
        /// AngleAt value plus 90° and plus 270°. The point is on the left when it lies nearer the
        /// plus-90° probe; a point on the curve is equally far from both and gives false.
        /// </summary>
        public static bool IsOnLeftSide(this Point3d p, Curve pl)
        {
            if (pl == null) return true;
            var p0 = pl.GetClosestPointTo(p, false);
            var angle0 = pl.AngleAt(p0);
            var p1 = p0.Polar(angle0 + Math.PI * 0.5, 1);
            var p2 = p0.Polar(angle0 + Math.PI * 1.5, 1);
            return p.DistanceTo(p1) < p.DistanceTo(p2);
        }

        /// <summary>
        /// XY坐标字符串如123,456.5 生成3d点
        /// </summary>
        /// <param name="str0"></param>
        /// <returns></returns>
        public static Point3d ToPoint3d(this string str0)
        {
            // Parentheses are removed, so "(123,456.5)" and "123,456.5" both give (123,456.5,0); a
            // third part sets Z. A string without a comma goes to ReadXML.
            Point3d pt = new Point3d();
            var sps = str0.Replace("(", "").Replace(")", "").Split(',');
            if (sps.Length > 1)
            {
                pt = new Point3d(Maths.ToDouble(sps[0]), Maths.ToDouble(sps[1]), sps.Length > 2 ? Maths.ToDouble(sps[2]) : 0);
            }
            else pt = (Point3d)pt.ReadXML(str0);
            return pt;
        }

        /// <summary>
        /// The first three parts form the minimum point and parts four to six the maximum, each
        /// missing part becoming 0: "1,2,3,4" gives min (1,2,3) and max (4,0,0). A string without a
        /// comma gives a default Extents3d.
        /// </summary>
        public static Extents3d ToExtents3d(this string str0)
        {
            Extents3d pt = new Extents3d();
            var sps = str0.Replace("(", "").Replace(")", "").Split(',');
            if (sps.Length > 1)
            {
                pt = new Extents3d(new Point3d(Maths.ToDouble(sps[0]), Maths.ToDouble(sps[1]), sps.Length > 2 ? Maths.ToDouble(sps[2]) : 0),
                    new Point3d(sps.Length > 3 ? Maths.ToDouble(sps[3]) : 0, sps.Length > 4 ? Maths.ToDouble(sps[4]) : 0, sps.Length > 5 ? Maths.ToDouble(sps[5]) : 0));
            }
            return pt;
        }

        /// <summary>
        /// Opens each id for read in one transaction on the working database; ids that are not
        /// block references are skipped. With skipduplicate, a position already in the result, by
        /// Point3dCollection.Contains, is not added again.
        /// </summary>
        public static Point3dCollection GetPointList(this ObjectIdCollection ids, bool skipduplicate = true)
        {
            Point3dCollection pts = new Point3dCollection();
            using (Transaction ts = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    BlockReference ent = ts.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (ent == null) continue;
                    if (!skipduplicate || !pts.Contains(ent.Position))
                        pts.Add(ent.Position);
                }
                ts.Commit();
            }
            return pts;
        }
        /// <summary>
        /// Steps param times the 3D length from p1 toward p2 along their XY direction, keeping p1's
        /// Z: p1=(0,0,0), p2=(4,0,0), param 0.25 gives (1,0,0).
        /// </summary>
        public static Point3d MidPointTo(this Point3d p1, Point3d p2, double param = 0.5)
        {
            return p1.Polar(p2, param * p1.DistanceTo(p2));
        }
        /// <summary>
        /// Out-of-range indices give 0 instead of throwing; the same guard appears in GetDist2d,
        /// GetVector and GetDistance.
        /// </summary>
        public static double Dist(this Point3dCollection pts, int i, int j)
        {
            if (i >= 0 && i < pts.Count && j >= 0 && j < pts.Count) return pts[i].DistanceTo(pts[j]);
            return 0;
        }
        /// <summary>
        /// Sums 3D segment lengths, unlike TotalLength, which ignores Z.
        /// </summary>
        public static double Dist(this Point3dCollection pts)
        {
            double a = 0;
            if (pts.Count > 1)
            {
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    a += pts[i + 1].DistanceTo(pts[i]);
                }
            }
            return a;
        }
        public static double GetDist2d(this List<Point3d> pts, int i, int j)
        {
            if (i >= 0 && i < pts.Count && j >= 0 && j < pts.Count) return Dist2d(pts[i], pts[j]);
            return 0;
        }
        public static Vector3d GetVector(this List<Point3d> pts, int i, int j)
        {
            if (i >= 0 && i < pts.Count && j >= 0 && j < pts.Count) return (pts[i].GetVectorTo(pts[j]));
            return new Vector3d();
        }
        public static double GetDistance(this List<Point3d> pts, int i, int j)
        {
            if (i >= 0 && i < pts.Count && j >= 0 && j < pts.Count) return pts[i].DistanceTo(pts[j]);
            return 0;
        }

        /// <summary>
        /// Always compares in 3D, while Eq compares in XY unless in3d is set.
        /// </summary>
        public static bool Equal(this Point3d pt, Point3d thatpt, double tol = 1e-6)
        {
            return pt.DistanceTo(thatpt) < tol;
        }
        public static bool Eq(this Point3d pt, Point3d thatpt, double tol = 1e-6,bool in3d=false)
        {
            return (in3d?pt.DistanceTo(thatpt):Dist2d(pt, thatpt)) < tol;
        }
        public static bool Eq2d(this Point3d pt, Point3d thatpt, double tol = 1e-6)
        { return Dist2d(pt, thatpt) < tol; }

        /// <summary>
        /// Sorts every candidate by 3D distance; OrderBy is stable, so on a tie the earlier point
        /// wins, and an empty input gives the default point at the origin.
        /// </summary>
        public static Point3d Near(this Point3d p, params Point3d[] pts) => pts.OrderBy(x => x.DistanceTo(p)).FirstOrDefault();

        public static Point3d Near(this Point3d p, IEnumerable<Point3d> pts) => pts.OrderBy(x => x.DistanceTo(p)).FirstOrDefault();

        public static Point3d Near(this Point3d p, Point3dCollection pts) => p.Near(pts.ToList());

        /// <summary>
        /// Goes through Near, so an empty collection gives the distance to the origin, while the
        /// IEnumerable and params overloads throw on empty input through Min.
        /// </summary>
        public static double MinDist(this Point3d p, Point3dCollection pts) => p.DistanceTo(p.Near(pts));

        public static double MinDist(this Point3d p, IEnumerable<Point3d> pts) => pts.Min(x => x.DistanceTo(p));

        public static double MinDist(this Point3d p, params Point3d[] pts) => pts.Min(x => x.DistanceTo(p));
        /// <summary>
        /// Returns the closest point farther than tol from p, skipping points that coincide with
        /// it. If all lie within tol the farthest is returned; an empty array throws in Last.
        /// </summary>
        public static Point3d NearBut(this Point3d p,double tol, params Point3d[] pts)
        {
            var rsts= pts.OrderBy(x => x.DistanceTo(p)).ToArray();
            foreach ( var rst in rsts)
            {
                if (rst.DistanceTo(p) > tol) return rst;
            }
            return rsts.Last();
        }

        public static Point3d Far(this Point3d p, params Point3d[] pts) => pts.OrderByDescending(x => x.DistanceTo(p)).FirstOrDefault();

        public static Point3d Far(this Point3d p, IEnumerable<Point3d> pts) => pts.OrderByDescending(x => x.DistanceTo(p)).FirstOrDefault();

        public static Point3d Far(this Point3d p, Point3dCollection pts) => pts.ToList().OrderByDescending(x => x.DistanceTo(p)).FirstOrDefault();

        /// <summary>
        /// Sets both Z values to 0 before measuring, so (0,0,0) to (3,4,9) is 5.
        /// </summary>
        public static double Dist2d(this Point3d pt, Point3d pt2)
        {
            return pt.NoZ().DistanceTo(pt2.NoZ());
        }

        public static Point2d To2d(this Point3d p)
        {
            return new Point2d(p.X, p.Y);
        }

        public static Point3d NoZ(this Point3d p)
        {
            return new Point3d(p.X, p.Y, 0);
        }
        public static Point3dCollection NoZ(this Point3dCollection pts)
        {
            return pts.ToList().Select(x => new Point3d(x.X, x.Y, 0)).ToCollection();
        }

        public static void Swap(this Point3dCollection pts, int i, int j)
        {
            var pt = pts[i];
            pts[i] = pts[j];
            pts[j] = pt;
        }
        public static void Add(this Point3dCollection pts, Point3dCollection ptsthat)
        {
            foreach (Point3d pt in ptsthat)
            {
                pts.Add(pt);
            }
        }

        /// <summary>
        /// 转世界坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d ToWCS(this Point3d pt)
        {
            // Applies the active document editor's current UCS matrix; it needs an open active
            // document, as does ToUCS, which applies the inverse matrix.
            return pt.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
        }

        /// <summary>
        /// 转本地坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d ToUCS(this Point3d pt)
        {
            return pt.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());
        }

        /// <summary>
        /// 极轴偏置
        /// </summary>
        /// <param name="basepoint"></param>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static Point3d Polar(this Point3d basepoint, double angle, double distance)
        {
            // Works in the XY plane with the angle in radians from the X axis, keeping Z; negative
            // distance goes the opposite way.
            return new Point3d(basepoint.X + distance * Math.Cos(angle), basepoint.Y + distance * Math.Sin(angle), basepoint.Z);

        }
        /// <summary>
        /// Chooses, of angle and angle + π, the direction that raises Y, then applies the signed
        /// distance along it. For angle -π/2 and distance 5 the second direction rises, so the
        /// point moves 5 upward; a horizontal angle has equal Y and takes angle + π.
        /// </summary>
        public static Point3d PolarUp(this Point3d basepoint, double angle, double distance)
        {
            var p1 = basepoint.Polar(angle, distance.Abs());
            var p2 = basepoint.Polar(angle + Math.PI, distance.Abs());
            if (p1.Y > p2.Y) return basepoint.Polar(angle, distance);
            else return basepoint.Polar(angle + Math.PI, distance);

        }
        /// <summary>
        /// Mirror of PolarUp: picks the direction that lowers Y, and a horizontal angle again takes
        /// angle + π.
        /// </summary>
        public static Point3d PolarDown(this Point3d basepoint, double angle, double distance)
        {
            var p1 = basepoint.Polar(angle, distance.Abs());
            var p2 = basepoint.Polar(angle + Math.PI, distance.Abs());
            if (p1.Y < p2.Y) return basepoint.Polar(angle, distance);
            else return basepoint.Polar(angle + Math.PI, distance);

        }
        /// <summary>
        /// Projects the vector onto the default Plane, which is the XY plane, so the result is the
        /// 2D angle of pt2 seen from pt1, from 0 up to 2π.
        /// </summary>
        public static double GetAngleTo(this Point3d pt1,Point3d pt2)=>pt1.GetVectorTo(pt2).Convert2d(new Plane()).Angle;

        /// <summary>
        /// Only the XY direction toward pt is used and basepoint's Z is kept; Polar3d follows the
        /// full 3D direction.
        /// </summary>
        public static Point3d Polar(this Point3d basepoint, Point3d pt, double distance)
        {
            double angle = basepoint.GetAngleTo(pt);
            return new Point3d(basepoint.X + distance * Math.Cos(angle), basepoint.Y + distance * Math.Sin(angle), basepoint.Z);
        }

        public static Point3d Polar3d(this Point3d basepoint, Point3d pt, double distance)
        {
            // Coincident points have no direction, so GetNormal would fail; basepoint is returned
            // unchanged instead.
            if (basepoint.DistanceTo(pt) < 1e-10) return basepoint;
            var v = basepoint.GetVectorTo(pt).GetNormal();
            return (basepoint + v * distance);
        }

        public static Point3d PolarUp(this Point3d basepoint, Point3d pt, double distance)
        {
            double angle = basepoint.GetAngleTo(pt);
            return basepoint.PolarUp(angle, distance);
        }

        ///<summary>
        ///以一点为极轴中心
        ///</summary>  
        public static Point3d CenterPolar(this Point3d Center, Point3d p0, Point3d p2, double distance)
        {
            // Unit points toward p0 and p2 are averaged through Coords.MidPoint, which gives the
            // bisector of the angle at Center. With Center at the origin, p0=(1,0,0), p2=(0,1,0)
            // and distance √2, the bisector is 45° and the result is (1,1,0).
            var p1 = Coords.MidPoint(Center.Polar(Center.GetAngleTo(p0), 1), Center.Polar(Center.GetAngleTo(p2), 1));
            return Center.Polar(Center.GetAngleTo(p1), distance);
        }
    }
}
