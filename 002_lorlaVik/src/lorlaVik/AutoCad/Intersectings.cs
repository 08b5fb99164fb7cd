/*
 * Collects intersection points between entities into Point3dCollections. The Entity overloads pass
 * the intersect mode straight to the platform call. The Curve overloads extend both curves and
 * then keep only the points lying within a tolerance of both. The collection overloads skip the
 * entity itself by reference and concatenate the points from each pair, so a shared point can
 * appear more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

using ZrxApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace lorlaVik.AutoCad
{
    using DbException = ZwSoft.ZwCAD.Runtime.Exception;
    /// <summary>
    /// 交点计算
    /// </summary>
    public static  class Intersectings
    {
        public static Point3dCollection IntersectWith(this Entity e, Entity other, Intersect its)
        {
            Point3dCollection points = new Point3dCollection();
            // Uses a default Plane, and zero graphics-system markers so that no subentity is
            // selected.
            e.IntersectWith(other, its, new Plane(), points, IntPtr.Zero, IntPtr.Zero);

            return points;
        }

        public static Point3dCollection IntersectWith(this Curve e, Curve other, double tol = 0.0001)
        {
            // ExtendBoth also finds apparent crossings, so the filter keeps only points whose
            // MinDist to each curve is below tol. For example, two lines that meet only when
            // extended yield a point far from at least one of them, and that point is dropped.
            var list = e.IntersectWith(other, Intersect.ExtendBoth).ToList().Where(x => e.MinDist(x)< tol & other.MinDist(x) < tol).ToList();
            if (list != null && list.Any())
            {
                return new Point3dCollection(list.ToArray());
            }
            else { return new Point3dCollection(); }
        }

        /// <summary>
        /// Every item must be a Curve, and each pair is checked with the default tolerance of
        /// 0.0001.
        /// </summary>
        public static Point3dCollection IntersectWith(this Curve e, IEnumerable<Curve> dbs,double tol = 0.0001)
        {
            Point3dCollection points = new Point3dCollection();
            foreach (Curve item in dbs)
            {
                if (e != item)
                {
                    points.Add(e.IntersectWith(item ,tol));
                }
            }
            return points;
        }

        /// <summary>
        /// Same as the list overload, but with a looser default tolerance of 0.01; a non-Curve item
        /// fails the foreach cast.
        /// </summary>
        public static Point3dCollection IntersectWith(this Curve e, DBObjectCollection dbs, double tol = 0.01)
        {
            Point3dCollection points = new Point3dCollection();
            foreach (Curve item in dbs)
            {
                if (e != item)
                {
                    points.Add(e.IntersectWith(item, tol));
                }
            }
            return points;
        }


            /// <summary>
            /// 给定的图形集合 ，计算与之相交的点
            /// </summary>
            /// <param name="e"></param>
            /// <param name="dbs">dbs中存在e，则将e排除掉</param>
            /// <returns></returns>
            public static Point3dCollection IntersectWith(this Entity e, DBObjectCollection dbs, Intersect its)
        {
            // When e and the item are both curves, the pair is skipped unless CanIntersectsWith
            // and IsConnectedTo both succeed. IsConnectedTo gets the sum of the two lengths.
            // Non-curve pairs are always intersected.
            Point3dCollection points = new Point3dCollection();
            foreach (Entity item in dbs)
            {
                if (e != item)
                {
                    var c = e as Curve;
                    if (c is object )
                    {
                        var c2 = item as Curve;
                        if (c2 is object && !(c2.CanIntersectsWith(c, 0.51) &&
                            c.IsConnectedTo( c2, c.Length() + c2.Length() )))
                        {
                            continue;
                        }
                    }
                    points.Add(e.IntersectWith(item,its));
                }
            }
            return points;
        }

        /// <summary>
        /// Intersects with every other entity in the list, with no pre-check.
        /// </summary>
        public static Point3dCollection IntersectWith(this Entity e, List<Entity> dbs, Intersect its)
        {
            Point3dCollection points = new Point3dCollection();
            foreach (Entity item in dbs)
            {
                if (e != item)
                {
                    points.Add(e.IntersectWith(item, its));
                }
            }
            return points;
        }

        /// <summary>
        /// 给定的图形集合 ，计算与之相交的点
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dbs">dbs中存在e，则将e排除掉</param>
        /// <returns></returns>
        public static Point3dCollection IntersectWith(this Entity e,List<Curve> dbs, Intersect its)
        {
            // Every item must be a Curve; points come from the Entity overload with the caller's
            // intersect mode.
            Point3dCollection points = new Point3dCollection();
            foreach (Curve item in dbs)
            {
                if (e != item)
                {
                    points.Add(e.IntersectWith(item, its));
                }
            }
            return points;
        }
    }
}
