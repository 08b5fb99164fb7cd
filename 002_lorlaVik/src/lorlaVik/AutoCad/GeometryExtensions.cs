/*
 * Geometric tests on rectangular extents. InsideP tests a point against the four-corner polygon of
 * an extents through Point3d.Inside. CrossP checks whether two point paths share any crossing
 * segment pair, testing each pair through Intersect2dExtension.CrossP. The Extents3d overload
 * builds a path for each extents and compares them. Bound returns the four corner points of an
 * extents or an entity.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.Linq;
using System.Collections.Generic;

namespace lorlaVik.AutoCad
{
    public static class GeometryExtensions
    {
        public static bool InsideP(this Point3d pt, Extents3d ext2)
        {
            return pt.Inside(new Point3dCollection() { ext2.MaxPoint, ext2.TopLeft(), ext2.MinPoint, ext2.BottomRight() });
        }
        /// <summary>
        /// Treats each sequence as a path of consecutive segments, so a sequence with fewer than
        /// two points has no segments and gives false.
        /// </summary>
        public static bool CrossP(this IEnumerable<Point3d> ext1, IEnumerable<Point3d> ext2)
        {
            List<Point3d> l1 = ext1.ToList();
            List<Point3d> l2 = ext2.ToList();
            for (int i = 0; i < l1.Count - 1; i++)
            {
                for (int j = 0; j < l2.Count - 1; j++)
                {
                    if (Intersect2dExtension.CrossP(l1[i], l1[i + 1], l2[j], l2[j + 1], out _, Intersect.OnBothOperands, false))
                        return true;
                }
            }
            return false;
        }
        public static bool CrossP(this Extents3d ext1, Extents3d ext2)
        {

            // The seven points run Max, TopLeft, Min, BottomRight, back to Max, then through
            // Center to Min. This adds a diagonal to the outline's segments, so the segment tests
            // cover the diagonal as well as the four sides.
            List<Point3d> l1 = new List<Point3d>()
            {
                ext1.MaxPoint, ext1.TopLeft(), ext1.MinPoint, ext1.BottomRight(),
                ext1.MaxPoint,ext1.Center(), ext1.MinPoint };
            List<Point3d> l2 = new List<Point3d>() { ext2.MaxPoint, ext2.TopLeft(), ext2.MinPoint, ext2.BottomRight(),
                ext2.MaxPoint,ext2.Center(), ext2.MinPoint };

            return l1.CrossP(l2);
        }

    public static Point3dCollection Bound(this Extents3d ext)
        {
            // Corners in the order Min, BottomRight, Max, TopLeft.
            return new Point3dCollection() { ext.MinPoint, ext.BottomRight(), ext.MaxPoint, ext.TopLeft() };
        }
        public static Point3dCollection Bound(this Entity ext)
        {
            return new Point3dCollection() { ext.MinPoint(), ext.BottomRight(),ext.MaxPoint(), ext.TopLeft() };
        }

    }
}
