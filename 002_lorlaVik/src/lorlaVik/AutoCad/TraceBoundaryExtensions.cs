/*
 * Finds closed outlines and regions in drawing curves, either around picked points or as the outer
 * edge of a set of curves. Most paths pass the curves through CurveToPolygonizer, which the
 * TraceBoundary overloads wrap, and then test points against the resulting polylines or build
 * Regions from them. The outer-edge methods build Regions, unite them with BooleanOperate and turn
 * the result back into polylines. Several methods fall back to a simpler approach when region
 * creation throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// 轮廓追踪
    /// </summary>
    public static class TraceBoundaryExtensions
    {
        /// <summary>
        /// 根据给定的轮廓点集合，获取轮廓曲线集合
        /// </summary>
        /// <param name="pts">轮廓点集合</param>
        /// <returns>返回给定的轮廓点集合外框并组成轮廓曲线的集合</returns>
        public static DBObjectCollection TraceBoundaryByPick(this Point3dCollection pts)
        {
            // The same editor instance is passed to every per-point trace.
            var ed = EDs.ED();
            var rets = new DBObjectCollection();
            foreach (Point3d p in pts)
            {
                // Results that are not curves are dropped, so the returned collection can hold
                // fewer items than there are points.
                if (p.TraceBoundary(ed) is Curve pl) rets.Add(pl);
            }
            return rets;
        }
        /// <summary>
        /// 选择遮盖住给定的给点集合的多段线轮廓
        /// </summary>
        /// <param name="pts">坐标集合</param>
        /// <returns>返回当前坐标集合覆盖的所有多段线</returns>
        public static DBObjectCollection TraceBoundary(this Point3dCollection pts)
        {
            var rets = new DBObjectCollection();
            // DXF group code 0 filters by entity type, and the pattern "*LINE" matches any type
            // name ending in LINE. If nothing is selected, the method returns an empty collection.
            var ss = Gets.OnScreen(true, new SelectionFilter(new TypedValue[] { new TypedValue(0, "*LINE") }));
            if (ss.Count > 0)
            {
                // The polygons are built from a clone of the selection, with smooth set to 10.
                var dbs = ss.Clone().TraceBoundary(10);
                var dictDividePts = new Dictionary<DBObject, Point3dCollection>();
                foreach (Polyline pl in dbs)
                {
                    // The divided points of each polygon are computed once, before the point loop,
                    // and reused for every input point.
                    dictDividePts.Add(pl, Curves.DividePts(pl, 0.1, 10));
                }
                foreach (Point3d p in pts)
                {
                    // Takes the first polygon in dictionary order whose divided points contain p.
                    var keyValuePair1 = dictDividePts.Where(x =>
                    {
                        return p.Inside(x.Value);
                    }).DefaultIfEmpty(new KeyValuePair<DBObject, Point3dCollection>(null, new Point3dCollection())).FirstOrDefault();
                    if (keyValuePair1.Value.Count > 0)
                        rets.Add(keyValuePair1.Key);
                }
            }
            return rets;
        }

        /// <summary>
        /// 获取给点坐标所在区域的多段线轮廓
        /// </summary>
        /// <param name="p">坐标点</param>
        /// <param name="dbs0">查找给定坐标所在区域的DBObjectCollection集</param>
        /// <returns></returns>
        public static Curve TraceBoundary(this Point3d p, DBObjectCollection dbs0)
        {
            Curve retCurve = null;
            // The first traced polygon that contains p wins, and the result is null if none
            // contains it.
            foreach (Polyline pl in dbs0.TraceBoundary(10))
            {
                if (p.Inside(Curves.DividePts(pl, 0.1, 10)))
                {
                    retCurve = pl;
                    break;
                }
            }
            return retCurve;
        }

        /// <summary>
        /// 获取给点坐标所在区域的多段线轮廓
        /// </summary>
        /// <param name="p">坐标点</param>
        /// <returns></returns>
        public static Curve TraceBoundary(this DBObjectCollection dbs0, Point3d p)
        {
            Curve retCurve = null;
            foreach (Polyline pl in dbs0.TraceBoundary(10))
            {
                // Unlike the overload above, this one tests p against the polyline's Coordinates()
                // rather than against DividePts output.
                if (p.Inside(pl.Coordinates()))
                {
                    retCurve = pl;
                    break;
                }
            }
            return retCurve;
        }

        /// <summary>
        /// 曲线轮廓提取
        /// </summary>
        /// <param name="dbs0">曲线闭合对象集合</param>
        /// <param name="smooth">曲线最大拉伸倍数</param>
        /// <returns>曲线的外轮廓</returns>
        public static List<Curve> TraceBoundary(this List<Curve> dbs0, int smooth = 10)
        {
            // A list adapter over the DBObjectCollection overload below.
            return dbs0.ToCollection().CurveToPolygonizer(smooth).ToList<Curve>();
        }

        /// <summary>
        /// 曲线轮廓提取
        /// </summary>
        /// <param name="dbs0">曲线闭合对象集合</param>
        /// <param name="smooth">曲线最大拉伸倍数</param>
        /// <returns>曲线的外轮廓</returns>
        public static DBObjectCollection TraceBoundary(this DBObjectCollection dbs0, int smooth = 10)
        {
            return dbs0.CurveToPolygonizer(smooth);
        }

        /// <summary>
        /// 曲线轮廓提取
        /// </summary>
        /// <param name="dbs0">曲线闭合对象集合</param>
        /// <param name="smooth">曲线最大拉伸倍数</param>
        /// <returns>曲线的外轮廓</returns>
        public static List<Region> TraceRegions(this DBObjectCollection dbs0, int smooth = 10)
        {
            // CurveToRegion yields groups of curves. The first curve in a group becomes the outer
            // region, and each later curve is subtracted from it.
            var retDBs = dbs0.CurveToRegion(smooth);
            var retRegions = new List<Region>();
            foreach (DBObjectCollection dbs in retDBs)
            {
                var rg = (dbs.FirstOrDefault() as Curve).ToRegion();
                // Regions with an area of 1e-10 or less are treated as degenerate and skipped. For
                // example, a sliver with an area of 1e-12 yields nothing, and a hole of that size
                // is not subtracted.
                if (rg != null && rg.Area > 1e-10)
                {
                    if (dbs.Count > 1)
                    {
                        for (int i = 1; i < dbs.Count; i++)
                        {
                            var rgMin = (dbs[i] as Curve).ToRegion();
                            if (rgMin != null && rgMin.Area > 1e-10)
                                rg.BooleanOperation(BooleanOperationType.BoolSubtract, rgMin);
                        }
                    }
                    retRegions.Add(rg);
                }
            }
            return retRegions;
        }

        /// <summary>
        /// 曲线轮廓提取
        /// </summary>
        /// <param name="dbs0">曲线闭合对象集合</param>
        /// <returns>曲线的外轮廓</returns>
        public static DBObjectCollection TraceBoundaryByRegion(this DBObjectCollection dbs0)
        {
            var retDBs = new DBObjectCollection();
            // Regions are built from the exploded, extended and broken pieces, but the outer
            // outlines come from the original curves.
            var breakedDBs = dbs0.Explode();
            // Each exploded piece is extended by 0.0001 before the pieces are broken into sets.
            breakedDBs.TryExtend(0.0001);

            try
            {
                var tepPls = dbs0.TraceOutsideBoundary(10);
                var rgs = Region.CreateFromCurves(breakedDBs.BreakInSets());
                // Returns an empty collection when no region can be formed.
                if (rgs.Count == 0) return retDBs;
                var plsNoArea = new List<Polyline>();
                foreach (Polyline pl in tepPls)
                {
                    // Only outer outlines with a non-zero area are kept for the comparison below.
                    if (pl.Area != 0)
                        plsNoArea.Add(pl);
                }
                foreach (DBObject o in rgs)
                {
                    if (o is Region rg)
                    {
                        foreach (DBObject o1 in rg.GetPolylines())
                        {
                            if (o1 is Polyline pl && pl.Area != 0)
                            {
                                // A region polyline is kept only if Compare matches it to none of
                                // the outer outlines, so outlines that equal the overall outer
                                // edge are left out.
                                if (plsNoArea.FirstOrDefault(x => pl.Compare(x)) == null) retDBs.Add(pl);
                            }
                        }
                    }
                }
                // If every region outline matched an outer outline, the outer outlines themselves
                // are returned.
                if (retDBs.Count == 0) retDBs = tepPls;
            }
            catch (Exception ex)
            {
                EDs.Princ("Using Topology: " + ex.Message);
                // On any exception, the method prints the message and polygonizes the broken
                // pieces with smooth set to 8.
                retDBs = breakedDBs.CurveToPolygonizer(8);
            }
            return retDBs;
        }

        /// <summary>
        /// 多个对象进行合并图形组合运算
        /// </summary>
        /// <param name="rs">区域集合</param>
        /// <param name="tp">并集、差集、合集</param>
        /// <returns>返回运算后的区域</returns>
        public static Region BooleanOperate(this DBObjectCollection rs, BooleanOperationType tp)
        {
            // The first Region in the collection becomes the result, and each later Region is
            // combined into it in collection order. Items that are not Regions are ignored.
            Region retRegion = null;
            foreach (object r in rs)
            {
                if (r is Region rg)
                {
                    if (retRegion == null) retRegion = rg;
                    else retRegion.BooleanOperation(tp, rg);
                }
            }
            // Returns a new empty Region when the collection holds no Region.
            return retRegion ?? new Region();
        }

        /// <summary>
        /// 得到图形的外轮廓
        /// </summary>
        /// <param name="dbs0">多边形集合</param>
        /// <returns>返回外轮廓多段线</returns>
        public static List<Curve> TraceOutsideBoundary(this List<Curve> dbs0, int smooth = 10)
        {
            // A list adapter over the DBObjectCollection overload below.
            return dbs0.ToCollection().TraceOutsideBoundary(smooth).ToList<Curve>();
        }

        /// <summary>
        /// 得到图形的外轮廓
        /// </summary>
        /// <param name="dbs0">多边形集合</param>
        /// <returns>返回外轮廓多段线</returns>
        public static DBObjectCollection TraceOutsideBoundary(this DBObjectCollection dbs0, int smooth = 10)
        {
            // The traced polygons are the result if region creation fails or yields no regions.
            var dbsRet = dbs0.TraceBoundary(smooth);
            try
            {
                var rgs = Region.CreateFromCurves(dbsRet);
                if (rgs.Count > 0)
                    dbsRet = rgs.BooleanOperate(BooleanOperationType.BoolUnite).GetPolylines();
            }
            catch
            { }
            return dbsRet;
        }

        /// <summary>
        /// 提取外边缘
        /// </summary>
        /// <param name="dbs0">闭合曲线的集合</param>
        /// <returns>外边缘的集合</returns>
        public static List<Curve> TraceOutsideBoundaryRegion(this List<Curve> dbs0, int smooth = 10)
        {
            // Delegates to the DBObjectCollection overload below, which takes no smooth argument.
            return dbs0.ToCollection().TraceOutsideBoundaryRegion().ToList<Curve>();
        }

        /// <summary>
        /// 提取外边缘
        /// </summary>
        /// <param name="dbs0">闭合曲线的集合</param>
        /// <returns>外边缘的集合</returns>
        public static DBObjectCollection TraceOutsideBoundaryRegion(this DBObjectCollection dbs0)
        {
            var retDBs = new DBObjectCollection();
            var rgs = new DBObjectCollection();
            try
            {
                // First tries regions from the exploded curves broken into sets. If that throws,
                // regions are built from the raw curves instead.
                rgs = Region.CreateFromCurves(dbs0.Explode().BreakInSets());
            }
            catch (Exception)
            {
                try
                {
                    rgs = Region.CreateFromCurves(dbs0);
                }
                catch { }
            }
            // If both attempts fail, or both yield no regions, an empty collection is returned.
            if (rgs.Count > 0)
                retDBs = rgs.BooleanOperate(BooleanOperationType.BoolUnite).GetPolylines();
            return retDBs;
        }
    }
}
