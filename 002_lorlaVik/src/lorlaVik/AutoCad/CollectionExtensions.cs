/*
 * Turns the CAD list types DBObjectCollection and Point3dCollection into arrays or lists, and
 * turns any Point3d sequence back into a Point3dCollection, so that LINQ can be used on them.
 */
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class CollectionExtensions
    {
        public static DBObject[] ToArray(this DBObjectCollection dbs)
        {
            return dbs.Cast<DBObject>().ToArray();
        }
        public static List<DBObject> ToList(this DBObjectCollection dbs)
        {
            return dbs.Cast<DBObject>().ToList();
        }
        public static Point3d[] ToArray(this Point3dCollection pts)
        {
            return pts.Cast<Point3d>().ToArray();
        }
        public static List<Point3d> ToList(this Point3dCollection pts)
        {
            return pts.Cast<Point3d>().ToList();
        }
        public static Point3dCollection ToCollection(this IEnumerable<Point3d> pts)
        {
            // A null or empty sequence yields an empty collection instead of throwing, so callers
            // can pass the result of a filter that matched nothing.
            if (pts == null || !pts.Any())
                return new Point3dCollection();
            return new Point3dCollection(pts.ToArray());
        }
    }
}
