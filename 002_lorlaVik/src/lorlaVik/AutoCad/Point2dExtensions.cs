/*
 * Converts ZwCAD 2D points: it packs a point sequence into a Point2dCollection and lifts a single
 * 2D point onto the Z = 0 plane.
 */
using ZwSoft.ZwCAD.Geometry;

using System.Collections.Generic;
using System.Linq;

using static lorlaVik.AutoCad.Point3dExtensions;
using static lorlaVik.DataStructure.ListExtensions;
// ReSharper disable All

namespace lorlaVik.AutoCad
{
    public static class Point2dExtensions
    {
        /// <summary>
        /// An empty sequence gives a new empty collection, and the sequence is enumerated twice,
        /// once by Count and once by ToArray.
        /// </summary>
        public static Point2dCollection ToCollection(this IEnumerable<Point2d> pts) => pts.Count() > 0 ? new Point2dCollection(pts.ToArray()) : new Point2dCollection();
        public static Point3d To3d(this Point2d p) => new Point3d(p.X, p.Y, 0);
    }
}
