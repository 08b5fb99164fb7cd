/*
 * Both extension methods split a set of drawing objects against a closed polyline: TrimInside
 * keeps what falls on one side and TrimOutside the complementary selection, and they return new or
 * cloned objects without changing the input collection. Exact-type text, circle, leader and block
 * objects are judged by the midpoint of their bounds against the polyline's extents. Wipeouts are
 * replaced by new rectangles cut at the polyline's top or bottom edge. Other curves are broken at
 * their crossings with the polyline, and the pieces are tested against a contour offset by 0.1.
 * The rebuilt wipeouts are moved to the front of the result.
 */
using System;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{

    public static class Trims
    {

        /// <summary>
        /// Returns clones of the listed types whose bounds midpoint lies strictly inside the
        /// polyline's extents, and curves or curve pieces chosen as below; a curve with no
        /// crossings is added itself, not a copy.
        /// </summary>
        public static DBObjectCollection TrimInside(this Polyline pl, DBObjectCollection indbs)
        {
            DBObjectCollection doR = new DBObjectCollection();
            // Wipeouts wait here and are only merged into the result after the loop.
            DBObjectCollection wips = new DBObjectCollection();
            // Создадим список допустимых объектов
            System.Collections.Generic.List<Type> types = new System.Collections.Generic.List<Type>
            { typeof(DBText), typeof(MText), typeof(Circle), typeof(Leader), typeof(BlockReference) };
            // Получим список точек для полилинии
            Point3dCollection pts = Coords.Get(pl);
            // Найдём мах и мin точки для отсечения (только 2D)
            Extents3d ext = (Extents3d) pl.Bounds;
            // Строим контур окончательно
            Curve fc = pl.GetFirstOffsetCurve(-0.1);
            Log log = new Log("Triminside", true, "log");
            foreach (DBObject indb in indbs)
            {
                log.LogWrite("d=" + indb.GetType());
                // Exact type equality is used, so subclasses of the listed types skip this branch.
                // Circle and Leader are curves too, but this branch runs first, so they never
                // reach the curve branch.
                if (types.Contains(indb.GetType()))
                {
                    if (indb is Entity ent && ent != null)
                    {
                        if (ent.Bounds != null)
                        {
                            Point3d mainP = Coords.MidPoint((Extents3d)ent.Bounds);
                            // Example: extents (0,0)-(100,50) and a text midpoint of (40,20) keep
                            // the text. A midpoint lying exactly on an edge fails the strict
                            // comparisons.
                            if (mainP.X < ext.MaxPoint.X && mainP.Y < ext.MaxPoint.Y &&
                                mainP.X > ext.MinPoint.X && mainP.Y > ext.MinPoint.Y)
                                doR.Add(indb.Clone() as DBObject);
                        }
                    }
                }                
                else if (indb.GetType() == typeof(Wipeout))
                {
                    // Only the source bounds are read. A new wipeout with database defaults
                    // replaces the original.
                    Wipeout f = indb as Wipeout;
                    var ext_f = f.Bounds.Value;
                    f = new Wipeout();
                    f.SetDatabaseDefaults();
                    // Example with extents top 50: wipeout bounds (10,40)-(30,200) pass 200 > 150,
                    // so the rectangle runs from (30,200) to (10,50). Bounds (10,-80)-(30,20) give
                    // (30,0) to (10,-80).
                    if (ext_f.MaxPoint.Y > ext.MaxPoint.Y + 100)
                        f.SetFrom(Coords.FromRectang(ext_f.MaxPoint, new Point3d(ext_f.MinPoint.X, ext.MaxPoint.Y, 0)), new Vector3d(0, 0, 0.1));
                    else
                        f.SetFrom(Coords.FromRectang(new Point3d(ext_f.MaxPoint.X, ext.MinPoint.Y, 0), ext_f.MinPoint), new Vector3d(0, 0, 0.1));
                    wips.Add(f);
                }
                else if (indb is Curve c && c != null)
                {
                    // Skips two-point curves whose start and end both lie within 0.1 of the
                    // polyline. Every other curve continues.
                    if (Coords.Get(c).Count != 2 || !(pl.MinDist(c.StartPoint) < 0.1 && pl.MinDist(c.EndPoint) < 0.1))
                    {
                        Point3dCollection pnts = new Point3dCollection();
                        pl.IntersectWith(c, Intersect.OnBothOperands, new Plane(),
                            pnts, IntPtr.Zero, IntPtr.Zero);
                        if (pnts.Count == 0)
                        {
                            // With no crossings, the whole curve is on one side. The start point
                            // tested with InsideP decides, and here the curve is kept when that
                            // test fails.
                            if (!c.StartPoint.InsideP(pts))
                                doR.Add(c);                            
                        }
                        else 
                        {
                            foreach (DBObject dBObject in c.BreakByPoints(pnts))
                            {
                                Point3dCollection pc = Coords.Get(dBObject);
                                // Two-point pieces with both ends within 1 of the polyline are
                                // dropped.
                                if (pc.Count == 2 && (pl.MinDist(pc[0]) < 1 && pl.MinDist(pc[1]) < 1))
                                    continue;
                                Point3dCollection pntsOut = new Point3dCollection();
                                (dBObject as Entity).IntersectWith(fc, Intersect.OnBothOperands,
                                    new Plane(), pntsOut, IntPtr.Zero, IntPtr.Zero);
                                // A piece is kept only if it never meets the 0.1 offset contour.
                                if (pntsOut.Count > 0)
                                    continue;
                                doR.Add(dBObject);
                            }
                        }
                    }
                }
            }
            // Each wipeout goes in at index 0, so the wipeouts end up in reverse order ahead of
            // all other results.
            foreach (DBObject wip in wips)
            {
                if (doR.Count > 0)
                    doR.Insert(0, wip);
                else 
                    doR.Add(wip);
            }
            return doR;
        }

        /// <summary>
        /// Same steps as TrimInside with each keep test inverted for listed types, unbroken curves
        /// and pieces. Wipeouts and the skipped two-point curves are handled identically.
        /// </summary>
        public static DBObjectCollection TrimOutside(this Polyline pl, DBObjectCollection indbs)
        {
            DBObjectCollection doR = new DBObjectCollection();
            DBObjectCollection wips = new DBObjectCollection();
            // Создадим список допустимых объектов
            System.Collections.Generic.List<Type> types = new System.Collections.Generic.List<Type>
            { typeof(DBText), typeof(MText), typeof(Circle), typeof(Leader), typeof(BlockReference) };
            // Получим список точек для полилинии
            Point3dCollection pts = Coords.Get(pl);
            // Найдём мах и мin точки для отсечения (только 2D)
            Extents3d ext = (Extents3d)pl.Bounds;
            // Строим контур окончательно
            Curve fc = pl.GetFirstOffsetCurve(-0.1);
            Log log = new Log("Triminside", true, "log");
            foreach (DBObject indb in indbs)
            {
                log.LogWrite("d=" + indb.GetType());
                if (types.Contains(indb.GetType()))
                {
                    if (indb is Entity ent && ent != null)
                    {
                        if (ent.Bounds != null)
                        {
                            Point3d mainP = Coords.MidPoint((Extents3d)ent.Bounds);
                            // Objects whose midpoint lies strictly inside the extents are skipped.
                            // All others, including those on an edge, are cloned into the result.
                            if (mainP.X < ext.MaxPoint.X && mainP.Y < ext.MaxPoint.Y &&
                                mainP.X > ext.MinPoint.X && mainP.Y > ext.MinPoint.Y)
                                continue;
                            doR.Add(indb.Clone() as DBObject);
                        }
                    }
                }
                else if (indb.GetType() == typeof(Wipeout))
                {
                    Wipeout f = indb as Wipeout;
                    var ext_f = f.Bounds.Value;
                    f = new Wipeout();
                    f.SetDatabaseDefaults();
                    if (ext_f.MaxPoint.Y > ext.MaxPoint.Y + 100)
                        f.SetFrom(Coords.FromRectang(ext_f.MaxPoint, new Point3d(ext_f.MinPoint.X, ext.MaxPoint.Y, 0)), new Vector3d(0, 0, 0.1));
                    else
                        f.SetFrom(Coords.FromRectang(new Point3d(ext_f.MaxPoint.X, ext.MinPoint.Y, 0), ext_f.MinPoint), new Vector3d(0, 0, 0.1));
                    wips.Add(f);
                }
                else if (indb is Curve c && c != null)
                {
                    if (Coords.Get(c).Count != 2 || !(pl.MinDist(c.StartPoint) < 0.1 && pl.MinDist(c.EndPoint) < 0.1))
                    {
                        Point3dCollection pnts = new Point3dCollection();
                        pl.IntersectWith(c, Intersect.OnBothOperands, new Plane(),
                            pnts, IntPtr.Zero, IntPtr.Zero);
                        if (pnts.Count == 0)
                        {
                            // An unbroken curve is kept only when its start point passes InsideP.
                            if (c.StartPoint.InsideP(pts))
                                doR.Add(c);
                        }
                        else
                        {
                            foreach (DBObject dBObject in c.BreakByPoints(pnts))
                            {
                                Point3dCollection pc = Coords.Get(dBObject);
                                if (pc.Count == 2 && (pl.MinDist(pc[0]) < 1 && pl.MinDist(pc[1]) < 1))
                                    continue;
                                Point3dCollection pntsOut = new Point3dCollection();
                                (dBObject as Entity).IntersectWith(fc, Intersect.OnBothOperands,
                                    new Plane(), pntsOut, IntPtr.Zero, IntPtr.Zero);
                                // Only pieces that cross or touch the 0.1 offset contour are kept
                                // here.
                                if (pntsOut.Count <= 0)
                                    continue;
                                doR.Add(dBObject);
                            }
                        }
                    }
                }
            }
            // Wipeouts are placed before all other results, in reverse order, just as in
            // TrimInside.
            foreach (DBObject wip in wips)
            {
                if (doR.Count > 0)
                    doR.Insert(0, wip);
                else
                    doR.Add(wip);
            }
            return doR;
        }
    }
}
