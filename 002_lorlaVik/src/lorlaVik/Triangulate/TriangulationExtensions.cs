/*
 * Collects 3D points from CAD objects for triangulation, and draws a triangulation back as closed
 * 3D polylines. The two collection overloads pass each object to the DBObject overload. That
 * overload takes Z from the text's content, from a named block attribute, or from the object's own
 * position. A point within the tolerance, in plan, of one already taken from the same object is
 * dropped. IDS grows in step with the points, so IDS[k] is the source of point k. Points are not
 * compared across different objects.
 */
namespace lorlaVik.Triangulate
{
    using lorlaVik.AutoCad;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Media.Media3D;
    using ZwSoft.ZwCAD.Colors;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.EditorInput;
    using ZwSoft.ZwCAD.Geometry;

    /// <summary>
    /// Helper methods for the Triangulator class
    /// </summary>
    public static class TriangulationExtensions
    {
        /// <summary>
        /// A constant representing the planar distance threshold (default 10^-10).
        /// </summary>
        internal const double DefaultPlaneDistanceTolerance = 0.0000000001;

        /// <summary>
        /// Resets IDS, then reads each id through a single open-close transaction on the working
        /// database.
        /// </summary>
        public static List<Point3d> GetPositions(this ObjectIdCollection ids, ref List<ObjectId> IDS, bool skipzero=false,string attribute="")
        {
            List<Point3d> rs = new List<Point3d>();
            IDS = new List<ObjectId>();
            if (ids.Count == 0) return rs;
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartOpenCloseTransaction())
            {
                for (int i = 0; i < ids.Count; ++i)
                {
                    var o = tr.GetObject(ids[i], OpenMode.ForRead, false);
                    var ps = o.GetPositions(ref IDS,skipzero,attribute);
                    rs.AddRange(ps);
                }
                tr.Commit();
            }
            return rs;
        }
        /// <summary>
        /// Does the same for objects that are already open, with no transaction.
        /// </summary>
        public static List<Point3d> GetPositions(this DBObjectCollection dbs, ref List<ObjectId> IDS, bool skipzero = false, string attribute = "")
        {
            List<Point3d> rs = new List<Point3d>();
            IDS = new List<ObjectId>();
            if (dbs.Count == 0) return rs;
            foreach (DBObject item in dbs)
            {
                rs.AddRange(item.GetPositions(ref IDS, skipzero, attribute));
            }
            return rs;
        }
   
        /// <summary>
        /// Get all positions of a dbobject, text, line, poly
        /// </summary>
        public static List<Point3d> GetPositions(this DBObject d,ref List<ObjectId> IDS, bool skipzero = false, string attribute = "")
        {
            List<Point3d> rs = new List<Point3d>();
            if (d == null) return rs;
            DBText dt = d as DBText;
            if (dt != null)
            {
                // Text: the parsed text string becomes Z, and a result of 0 falls back to the
                // text's own Z. For example, "12.5" at (3,4,0) gives (3,4,12.5).
                double z = Maths.CDouble(dt.TextString, 0);
                if(z==0) z= dt.Position.Z;
                Point3d p = new Point3d(dt.Position.X,dt.Position.Y, z);
                // With skipzero set, points whose Z is within 1e-10 of zero are dropped.
                if ((!skipzero || !z.Eq(0, DefaultPlaneDistanceTolerance)))
                {
                    if (!rs.Any(x => x.NoZ().DistanceTo(p.NoZ()) < DefaultPlaneDistanceTolerance))
                    { 
                    rs.Add(p);
                    IDS.Add(d.ObjectId);
                    }
                }
            }
            else
            {
                Curve c = d as Curve;
                if (c != null)
                {
                    // Curves are exploded into segments. Each segment's start and end points are
                    // kept unless one already kept lies within the tolerance in plan, so shared
                    // vertices appear only once. skipzero is not applied to curves.
                    foreach (Entity ii in c.Explode())
                    {

                        Curve i=(Curve)ii;
                        if (rs.Count(x => x.Dist2d(i.StartPoint) < DefaultPlaneDistanceTolerance) == 0)
                        {
                            rs.Add(i.StartPoint);
                            IDS.Add(d.ObjectId);
                        }
                        if (rs.Count(x => x.Dist2d(i.EndPoint) < DefaultPlaneDistanceTolerance) == 0)
                        {
                            rs.Add(i.EndPoint);
                            IDS.Add(d.ObjectId);
                        }

                    }
                }
                else
                {
                    BlockReference br = d as BlockReference;
                    if (br != null)
                    {
                        // Blocks: Z comes from the insertion point unless an attribute name is
                        // given and that attribute's value is non-empty, in which case the parsed
                        // value is used.
                        double z = br.Position.Z;                       
                        if (attribute != "")
                        {
                            string s = Blocks.Attribute(br, attribute, null);
                            if (s != "")
                                z = Maths.CDouble(s, 0);
                        }
                        Point3d p = new Point3d(br.Position.X, br.Position.Y, z);
                        if (!skipzero || !z.Eq(0, DefaultPlaneDistanceTolerance))
                        {
                            if (rs.Count(x => x.NoZ().DistanceTo(p.NoZ()) < DefaultPlaneDistanceTolerance) == 0)
                            {
                                rs.Add(p);
                                IDS.Add(d.ObjectId);
                            }
                        }
                    }
                    else
                    {
                        DBPoint dp = d as DBPoint;
                        if (dp != null)
                        {
                            // Points keep their full position, Z included.
                            Point3d p = dp.Position;
                            double z = p.Z;
                            if (!skipzero || !z.Eq(0, DefaultPlaneDistanceTolerance))
                            {
                                if (rs.Count(x => x.NoZ().DistanceTo(p.NoZ()) < DefaultPlaneDistanceTolerance) == 0)
                                {
                                    rs.Add(p);
                                    IDS.Add(d.ObjectId);
                                }
                            }
                        }
                    }
                }
            }
            return rs;
        }
       
        /// <summary>
        /// Draw this 3d mesh
        /// </summary>
        public static ObjectIdCollection Draw(this Triangulation cdtn)
        {
            ObjectIdCollection rs = new ObjectIdCollection();
            try
            {
                var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    using (ZwSoft.ZwCAD.DatabaseServices.Transaction acTrans = doc.TransactionManager.StartTransaction())
                    {
                        Database acCurDb = doc.Database;
                        // Open the current space for write
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acCurDb.CurrentSpaceId,
                                              OpenMode.ForWrite, false, true) as BlockTableRecord;
                        foreach (Point3dCollection f in cdtn.Faces)
                        {

                            Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, f, true);
                            poly.Closed = true;
                            rs.Add(poly.ToDatabase(acTrans, acBlkTblRec, -1));
                        }
                        acTrans.Commit();
                    }
                }
            }
            catch { }
            return rs;
        }
        public static double Area(this Point3dCollection face)
        {
            // Uses only the first three vertices, so the face is taken to be a triangle.
            return Area(face[0], face[1], face[2]);
        }
        //code: http://geomalgorithms.com/a01-_area.html#2D%20Polygons
        public static double Area(Point3d A, Point3d B, Point3d C)
        {
            // Half the absolute cross product of AB and AC in plan, with Z ignored. For example,
            // A(0,0), B(4,0) and C(0,3) give 0.5 × |4·3 − 0·0| = 6.
            return 0.5 * DoubleExtensions.Abs((B.X - A.X) * (C.Y - A.Y) - (C.X - A.X) * (B.Y - A.Y));
        }
    }
}
