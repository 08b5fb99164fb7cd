using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using lorlaVik.AutoCad;


namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Geometry help functions
    /// </summary>
    public static class Curves
    {
        /// <summary>
        /// 获取hatch的边界
        /// </summary>
        /// <param name="hatch"></param>
        /// <returns></returns>
        public static DBObjectCollection GetBoundaries(this Hatch hatch)
        {  // Create our collection of boundary curves

            // Each polyline loop becomes one polyline. Other loops are rebuilt segment by segment
            // and then joined. Every result takes the hatch's layer and colour index.
            DBObjectCollection curves = new DBObjectCollection();

            // We'll get the boundary of the hatch using its loops

            Plane plane = hatch.GetPlane();

            int numLoops = hatch.NumberOfLoops;

            // IsPeriodic needs a ref argument, and the period it writes is not read.
            double period = 0;

            for (int n = 0; n < numLoops; n++)

            {  // Get the current hatch loop

                HatchLoop hl = hatch.GetLoopAt(n);
                EDs.Princ("lop=" + hl.IsPolyline.ToString(), "");
                // We'll handle the polyline and non-polyline cases differently
                     
                if (hl.IsPolyline)
                {  // The polyline case is straight-forward - we just

                   // create a new polyline with the appropriate properties...
                    Polyline pl = new Polyline();
                   
                    // ... and copy its vertex information

                    int ind = 0;
                    foreach (BulgeVertex bv in hl.Polyline)
                    {
                        // Vertices keep their bulges, so arc segments in polyline loops survive
                        // the copy.
                        pl.AddVertexAt(ind++, bv.Vertex, bv.Bulge, 0, 0);
                    }
                   
                    // Then we just add it to our DBObjectCollection
                    curves.Add(pl);
                }

                else

                {  // This second case is a fair bit trickier: we need to iterate

                    // through the curve segments of the loop...

                    foreach (Curve2d cv in hl.Curves)
                    {  // ... handle the various curve types separately

                        LineSegment2d ls = cv as LineSegment2d;
                        CircularArc2d ca = cv as CircularArc2d;
                        EllipticalArc2d ea = cv as EllipticalArc2d;
                        NurbCurve2d nc = cv as NurbCurve2d;

                        if (ls != null)
                        {  // Lines are easy to handle: just create a DBObject

                            // and add it directly to the collection

                            Line l = new Line(ls.StartPoint.To3d(),

                                             ls.EndPoint.To3d());

                            curves.Add(l);
                        }
                        else if (ca != null)
                        {  // This constructs the various candidate circles...

                            // A closed arc, or one whose sweep is under 1e-5 radians, becomes a
                            // full Circle.
                            if (ca.IsClosed() || Math.Abs(ca.EndAngle - ca.StartAngle) < 1e-5)
                            {
                               
                                Circle c = new Circle(
                                                      new Point3d(plane, ca.Center), plane.Normal,
                                                      ca.Radius );

                                curves.Add(c);
                            }
                            else
                            {  // ... and arcs


                                // An Arc entity always runs counter-clockwise about its normal, so
                                // clockwise loop arcs are reversed first.
                                if (ca.IsClockWise)
                                {
                                    ca = ca.GetReverseParameterCurve() as CircularArc2d;
                                }
                                // CircularArc2d angles are measured from its ReferenceVector,
                                // while Arc angles are measured on the plane. The reference
                                // vector's angle on the plane is therefore added to both ends.
                                double ang = new Vector3d(plane, ca.ReferenceVector).AngleOnPlane(plane);
                                double fAngStart = ca.StartAngle + ang;
                                double fAngEnd = ca.EndAngle + ang;
                                Arc arc = new Arc(
                                                 new Point3d(plane, ca.Center),plane.Normal,                                                 
                                                  ca.Radius,                                         fAngStart,fAngEnd);
                                curves.Add(arc);
                            }
                        }
                        else if (ea != null)
                        {  // This constructs the ellipses

                            // The Ellipse takes the major axis scaled to the full major radius,
                            // plus the minor-to-major ratio. Example: radii 4 and 2 give a ratio
                            // of 0.5.
                            Ellipse e = new Ellipse(new Point3d(plane, ea.Center),

                                                   plane.Normal,

                                                   new Vector3d(plane, ea.MajorAxis) * ea.MajorRadius,

                                                   ea.MinorRadius / ea.MajorRadius,

                                                   ea.StartAngle, ea.EndAngle);

                            // Set the ellipse parameters after constructing

                            e.GetType().InvokeMember("StartParam",

                                                    BindingFlags.SetProperty,

                                                    null, e, new object[] { ea.StartAngle });

                            // StartParam and EndParam are set by reflection after construction, so
                            // the stored parameters are the loop's StartAngle and EndAngle.
                            e.GetType().InvokeMember("EndParam",

                                                    BindingFlags.SetProperty,

                                                    null, e, new object[] { ea.EndAngle });



                            curves.Add(e);
                        }
                        else if (nc != null)
                        {  // This constructs the various NURBS (splines)...

                            // Splines with fit data are rebuilt from their fit points and end
                            // tangents. Other splines are rebuilt from control points, knots and
                            // weights.
                            if (nc.HasFitData)
                            {  // The first approach uses the fit data...

                                NurbCurve2dFitData fd = nc.FitData;

                                using (Point3dCollection p3c = new Point3dCollection())

                                {

                                    foreach (Point2d p2 in fd.FitPoints)

                                        p3c.Add(new Point3d(plane, p2));



                                    Spline spl =

                                        new Spline(p3c, new Vector3d(plane, fd.StartTangent),

                                                   new Vector3d(plane, fd.EndTangent),

                                                   fd.Degree, fd.FitTolerance.EqualPoint);

                                    curves.Add(spl);
                                }
                            }

                            else

                            {  // If there is no fit data, we use the NURBS data

                                NurbCurve2dData dat = nc.DefinitionData;

                                using (Point3dCollection p3c = new Point3dCollection())

                                {

                                    DoubleCollection kts = new DoubleCollection(dat.Knots.Count);

                                    foreach (Point2d p2 in dat.ControlPoints)

                                        p3c.Add(new Point3d(plane, p2));



                                    // Copy the knots to our DoubleCollection

                                    foreach (double kt in dat.Knots)

                                        kts.Add(kt);

                                    Spline spl =

                                        new Spline(dat.Degree, dat.Rational, nc.IsClosed(), nc.IsPeriodic(ref period),

                                                   p3c, kts, dat.Weights,
                                                   dat.Knots.Tolerance, dat.Knots.Tolerance);

                                    curves.Add(spl);
                                }
                            }
                        }
                    }

                    // Entities contained in boundary of a hatch are all disjoined. Combine will try to joint them into closed polylines
                    curves = Curves.TryCombine(curves);
                }
            }

            // Set the vars of the boundary entities to the same of the hatch
            foreach (Entity ent in curves)
            {
                // A failure here is swallowed. That entity keeps its own layer or colour, and the
                // other entities are still styled.
                try
                {
                    ent.Layer = hatch.Layer;
                    ent.ColorIndex = hatch.ColorIndex;
                }
                catch
                {
                }
            }//foreach(Entity ent in curves)
            return curves;
        }//public static DBObjectCollection GetBoundaries(this Hatch hatch)

        /// <summary>
        /// part of Combine function
        /// try to joint disjoined curves
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="dbs"></param>
        /// <param name="skip"></param>
        /// <param name="checkcodirect"></param>
        private static void AddNextSegment(Curve cv, DBObjectCollection dbs, ref DBObjectCollection skip, bool checkcodirect)
        {
            // A successful join changes cv's end points, so curves already passed over may now
            // connect. Scanning repeats until a full pass joins nothing.
            bool goagain = true;
            // Iterate until two mathching curves found
            while (goagain)
            {
                goagain = false;
                foreach (DBObject obj in dbs)
                {
                    Curve cur = obj as Curve;
                    // Joined curves go into skip, so they are neither joined twice nor started as
                    // chains of their own in Combine.
                    if ((cur != null) && (cur != cv) && (!skip.Contains(obj)))
                    {
                        if (cv.IsConnectedTo(cur))
                        {
                            if (checkcodirect)
                            {
                                // With checkcodirect set, only curves running the same way within
                                // 0.0001 are joined.
                                if (cv.IsCodirectionalTo(cur,0.0001))
                                {
                                    // A join that JoinEntity rejects is ignored. That curve stays
                                    // in dbs and is tried again if another join starts a new pass.
                                    try
                                    {
                                       
                                        // Matching curve - join it to this curve and delete
                                      // our reference to it
                                        cv.JoinEntity(cur);
                                        skip.Add(cur);
                                        goagain = true;
                                    }
                                    catch
                                    {
                                    }
                                }

                            }
                            else
                            {
                                try
                                {
                                    // Matching curve - join it to this curve and delete
                                    // our reference to it
                                    cv.JoinEntity(cur);
                                    skip.Add(cur);
                                    goagain = true;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }

        }//private static void AddNextSegment(Curve cv, DBObjectCollection dbs, ref DBObjectCollection skip, bool checkcodirect)
        /// <summary>
        /// Combine a collection of dbobjects into a connected polyline
        /// </summary>
        /// <param name="dbs"></param>
        /// <returns></returns>
        public static DBObjectCollection Combine(this DBObjectCollection dbs, bool checkcodirect)
        {
            // No need to process less than 2 curves
            if (dbs.Count <= 1)
            {
                // One item or none returns the input collection itself.
                return dbs;
            }
            // Each chain is built on the first unvisited curve, which JoinEntity changes in place.
            // The result holds those curves, and non-curves are dropped.
            DBObjectCollection BCC = new DBObjectCollection();
            DBObjectCollection skip = new DBObjectCollection();

            // Iterate through the collection of curves
            foreach (DBObject dbO in dbs)
            {
                Curve cur = dbO as Curve;
                if (cur != null)
                {
                    // If we've not done this curve then create a collection with it
                    if (!skip.Contains(cur))
                    {
                        skip.Add(cur);
                        // Iterate the master collection and try to join a matching curve
                        AddNextSegment(cur, dbs, ref skip, checkcodirect);
                        BCC.Add(cur);
                    }
                }
            }
            return BCC;
        }//public static DBObjectCollection Combine(this DBObjectCollection dbs, bool checkcodirect)
        /// <summary>
        /// This works like the overload above, but joins everything FindConnected returns in one
        /// JoinEntities call. An exception from that call is not caught here.
        /// </summary>
        public static DBObjectCollection Combine(DBObjectCollection dbs)
        {
            // No need to process less than 2 curves
            if (dbs.Count <= 1)
            {
                return dbs;
            }
            DBObjectCollection BCC = new DBObjectCollection();
            DBObjectCollection skip = new DBObjectCollection();

            // Iterate through the collection of curves
            foreach (DBObject dbO in dbs)
            {
                Curve cur = dbO as Curve;
                if (cur != null)
                {
                    // If we've not done this curve then create a collection with it
                    if (!skip.Contains(cur))
                    {
                        skip.Add(cur);
                        // Iterate the master collection and try to join a matching curve
                        DBObjectCollection toj = cur.FindConnected(dbs, skip);
                        if (toj.Count > 0)
                        {
                        
                                cur.JoinEntities(toj.Cast<Entity>().ToArray());
                         
                           
                        }
                        BCC.Add(cur);
                    }
                }
            }
            return BCC;
        }//public static DBObjectCollection Combine(DBObjectCollection dbs)
        /// <summary>
        /// 线到点最小距离
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double MinDist(Curve cv, Point3d p, bool extend)
        {
            // With extend true the distance is measured to the curve's extension, so it can be
            // smaller than the distance to the curve itself.
            return p.DistanceTo(cv.GetClosestPointTo(p, extend));
        }


        /// <summary>
        /// The rectangle is left open, so it is drawn as three sides unless the caller sets Closed.
        /// </summary>
        public static Polyline Rec(Extents2d ext)
        {
            Point2d minp2 = ext.MinPoint, maxp2 = ext.MaxPoint;
            return Rec(minp2, maxp2, false);
        }
        /// <summary>
        /// Builds a w by h rectangle from the origin through the Point3d overload. It is closed by
        /// default.
        /// </summary>
        public static Polyline Rectangle(double w, double h, bool closed=true)
        {
            return Rec( Point3d.Origin,new Point3d(w,h,0),closed);
        }
        public static Polyline Rec(Point2d minp, Point2d maxp, bool closed = false)
        {
            Polyline pline = new Polyline(4);
            // Each vertex is inserted at index 0, so the stored order is the reverse of these
            // calls: (maxX, minY), max, (minX, maxY), min. Example: min (0,0) and max (4,3) give
            // (4,0), (4,3), (0,3), (0,0).
            pline.AddVertexAt(0, minp, 0, 0, 0);
            pline.AddVertexAt(0, new Point2d(minp.X, maxp.Y), 0, 0, 0);
            pline.AddVertexAt(0, maxp, 0, 0, 0);
            pline.AddVertexAt(0, new Point2d(maxp.X, minp.Y), 0, 0, 0);

            pline.Closed = closed;
            return pline;

        }
        /// <summary>
        /// Uses the same vertex order as the Point2d overload, and the Z of both corners is
        /// dropped.
        /// </summary>
        public static Polyline Rec(Point3d minp, Point3d maxp, bool closed = false)
        {
            Polyline pline = new Polyline(4);
            pline.AddVertexAt(0, new Point2d(minp.X, minp.Y), 0, 0, 0);
            pline.AddVertexAt(0, new Point2d(minp.X, maxp.Y), 0, 0, 0);
            pline.AddVertexAt(0, new Point2d(maxp.X, maxp.Y), 0, 0, 0);
            pline.AddVertexAt(0, new Point2d(maxp.X, minp.Y), 0, 0, 0);

            pline.Closed = closed;
            return pline;

        }
        /// <summary>
        /// Left offsets go along ang + π/2 and right offsets along ang - π/2. Because vertices are
        /// inserted at index 0, the stored order is p1 right, p2 right, p2 left, p1 left.
        /// </summary>
        public static Polyline Rec(Point3d p1, Point3d p2, double left, double right, bool closed = false)
        {
            double ang = p1.GetAngleTo(p2);
            Polyline pline = new Polyline(4);
            pline.AddVertexAt(0, p1.Polar(ang + Math.PI / 2, left).To2d(), 0, 0, 0);
            pline.AddVertexAt(0, p2.Polar(ang + Math.PI / 2, left).To2d(), 0, 0, 0);
            pline.AddVertexAt(0, p2.Polar(ang - Math.PI / 2, right).To2d(), 0, 0, 0);
            pline.AddVertexAt(0, p1.Polar(ang - Math.PI / 2, right).To2d(), 0, 0, 0);

            pline.Closed = closed;
            return pline;
        }
       


        /// <summary>
        /// Offsets by left and by -right, then closes the band with lines between the two start
        /// points and between the two end points. It returns null when either first offset result
        /// is not a Polyline or when the join fails.
        /// </summary>
        public static Polyline RecOffset(this Polyline pl, double left, double right)
        {
            Polyline plRes = null;
            DBObjectCollection dbs = ((Curve)pl).GetOffsetCurves(left);
            DBObjectCollection dbs2 = null;
            dbs2 = ((Curve)pl).GetOffsetCurves(-right);
            // The GetType() equality test rejects subclasses of Polyline as well as other curve
            // types.
            if (dbs.Count > 0 && dbs2.Count > 0 && dbs[0].GetType() == typeof(Polyline)
                && dbs2[0].GetType() == typeof(Polyline))
            {
                Polyline pl1 = dbs[0] as Polyline;
                Polyline pl2 = dbs2[0] as Polyline;
                Line l1 = new Line(pl1.StartPoint, pl2.StartPoint);
                Line l2 = new Line(pl1.EndPoint, pl2.EndPoint);
                try
                {
                    pl1.JoinEntities(new Entity[] { l1, pl2, l2 });
                    plRes = pl1;
                }
                catch
                {

                }
            }
            return plRes;
        }//public static Polyline RecOffset(this Polyline pl, double left, double right)
        /// <summary>
        /// Turns the line into a two-vertex polyline and reuses the polyline version.
        /// </summary>
        public static Polyline RecOffset(this Line ln, double left, double right)
        {
            return RecOffset( FromVertexs(ln.StartPoint, ln.EndPoint), left, right);
        }//public static Polyline RecOffset(this Line ln, double left, double right)

        /// <summary>
        /// RecOffsetTo is called with closed false so the first point is not repeated, and closing
        /// is left to the Closed flag. Here extend defaults to false, unlike RecOffsetTo.
        /// </summary>
        public static Polyline RecOffset(this Point3d _p1,Point3d _p2, double left, bool extend = false, bool closed = true)
        {
            return RecOffsetTo(_p1, _p2, left, extend, false).FromVertexs(closed);
        }//public static Polyline RecOffset(Point3d _p1,Point3d _p2, double left, bool extend, bool closed)

        /// <summary>
        /// 获取_p1,_p2两点沿着边线旋转90度各偏移left的距离形成的矩形的点坐标集合
        /// </summary>
        /// <param name="_p1">直线1点</param>
        /// <param name="_p2">直线2点</param>
        /// <param name="left">偏距</param>
        /// <param name="extend">默认true,是否两端也一定距离</param>
        /// <param name="closed">closed 是否显示矩形闭合</param>
        /// <returns></returns>
        public static List<Point3d> RecOffsetTo(this Point3d _p1, Point3d _p2, double left, bool extend = true, bool closed = true)
        {
           
            // Example: p1 (0,0), p2 (10,0), left 1 with extend. The ends move to (-1,0) and
            // (11,0), and the corners in list order are (-1,1), (-1,-1), (11,-1), (11,1).
            Point3d p1 = _p1, p2 = _p2;
            Vector3d dir = p1.GetVectorTo(p2).GetNormal();
            if (extend)
            {
                p1 -= dir * left;
                p2 += dir * left;
            }
            Point3d pp1 = p1+dir.RotateBy(Math.PI/2,Vector3d.ZAxis)* left;
            Point3d pp2 = p1 + dir.RotateBy(-Math.PI / 2, Vector3d.ZAxis) * left;
            Point3d pp3 = p2 + dir.RotateBy(Math.PI / 2, Vector3d.ZAxis) * left;
            Point3d pp4 = p2 + dir.RotateBy(-Math.PI / 2, Vector3d.ZAxis) * left;
            // The order pp1, pp2, pp4, pp3 walks round the rectangle instead of crossing it.
            List<Point3d> pts = new List<Point3d>() { pp1, pp2, pp4, pp3 };
            if (closed)
            {
                // With closed set the first point is repeated, giving five points.
                pts.Add(pp1);
            }
            return pts;
        }//public static List<Point3d> RecOffsetTo(this Point3d _p1, Point3d _p2, double left, bool extend, bool closed)

        /// <summary>
        /// Calc bulge from arc
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="clockwise"></param>
        /// <returns></returns>
        public static double BulgeFromCurve(this Curve cv, bool clockwise)
        {
            // Anything that is not an Arc returns bulge 0, so lines and other curves become
            // straight polyline segments.
            double blg = 0.0;
            Arc arc = cv as Arc;
            if (arc != null)
            {
                double stang;
                // Arc angles are kept in 0..2π, so an arc that crosses angle zero has StartAngle
                // above EndAngle. 8 * Atan(1) is 2π, and taking it off the start makes the sweep
                // positive. Example: start 350°, end 10° gives a start of -10° and a sweep of 20°.
                if (arc.StartAngle > arc.EndAngle)
                {
                    stang = arc.StartAngle - 8 * Math.Atan(1);
                }
                else
                {
                    stang = arc.StartAngle;
                }

                // Bulge is the tangent of a quarter of the swept angle. A semicircle sweeps π and
                // gives tan(π/4) = 1. A 20 degree arc gives tan(5°), about 0.0875.
                blg = Math.Tan((arc.EndAngle - stang) / 4);

                // Direction of the arc affects the bulge sign
                if (clockwise)
                    blg = -blg;
            }
            return blg;
        }//  public static double BulgeFromCurve(this Curve cv, bool clockwise)
        /// <summary>
        /// 尝试沿着线走一遍所有封闭形状Combine the selected curves into single polyline when they are connected in route.
        /// </summary>
        /// <param name="cvs"></param>
        /// <param name="samelayer"></param>
        /// <returns></returns>
        public static DBObjectCollection TryCombineRoute(DBObjectCollection cvs, bool samelayer)
        {

            DBObjectCollection BCC = new DBObjectCollection();
            // Fewer than two items returns the input collection itself rather than a new one.
            if (cvs.Count < 2)
            {
                // No need to process less than 2 curves
                return cvs;
            }
            Plane plane = null;
            // A default Plane is the world XY plane through the origin. Convert2d therefore keeps
            // X and Y, and the PlaneToWorld transform at the end leaves the vertices where they
            // are.
            using (plane = new Plane())
            {
                bool quitLoop = false;
                // Each pass moves closed curves straight to the output and seeds a new polyline
                // with the first open curve. The polyline grows from its end, then is reversed and
                // grows from the other end. Passes repeat until nothing is left or only non-curves
                // remain.
                while (quitLoop == false && cvs.Count > 0)
                {
                    // We'll start by finding the first curve in the collection
                    int open = 0;
                    int ignored = 0;
                    int startCurveIndex = -1;
                    for (int i = 0; i < cvs.Count; i++)
                    {
                        Curve cur = cvs[i] as Curve;
                        if (cur == null)
                        {
                            ignored++;
                            continue;
                        }
                        // If its a valid curve then increment the open count
                        // and save this as a possible start curve
                        if (cur.Closed || (cur.StartPoint.DistanceTo(cur.EndPoint) < 1e-9))
                        {
                            // Just copy closed curves to our collection
                            BCC.Add(cur);
                            // Removing an item shifts the later ones down, so i is stepped back to
                            // read the same index again.
                            cvs.Remove(cur);
                            i--;
                            continue;
                        }
                        else
                        {
                            open++;

                            if (startCurveIndex == -1)
                            {
                                startCurveIndex = i;
                            }
                        }//if (cur.Closed || (cur.StartPoint == cur.EndPoint))
                    }//for (int i = 0; i < cvs.Count; i++)
                    // If we found a start curve we can process it
                    if (startCurveIndex >= 0)
                    {
                        // Get the start curve and create a curve container
                        // (we'll use a polyline)...
                        Curve startcv = (Curve)cvs[startCurveIndex];
                        Polyline pl = new Polyline();
                        // The seed's own bulge goes on vertex 0, so an arc used as the seed keeps
                        // its curvature.
                        pl.AddVertexAt(pl.NumberOfVertices, startcv.StartPoint.Convert2d(plane),
                                      startcv.BulgeFromCurve(false), 0, 0);
                        pl.AddVertexAt(pl.NumberOfVertices, startcv.EndPoint.Convert2d(plane), 0, 0, 0);

                        // Eventually we'll reverse the curve if it's connected in
                        // the wrong direction, but we're not there yet

                        // Remove from our collection...
                        cvs.Remove(startcv);

                        // ... and record where its end point is as it is the point we'll
                        // "grow" from
                        Point3d ptNext = startcv.EndPoint;
                        pl.Layer = startcv.Layer;
                        // Curves that are joined are disposed, so callers must not use them after
                        // the call. cvs itself loses every curve that was consumed.
                        startcv.Dispose();

                        // With the starting curve processed, let's iterate through the
                        // collection until we've added the last curve found
                        int ncvs = cvs.Count + 1;
                        // ncvs holds the count from before the last scan. The loop stops when a
                        // scan joins nothing, or when only the ignored non-curves are left.
                        // Starting it at Count + 1 lets the first scan run.
                        while (cvs.Count > ignored && cvs.Count < ncvs)
                        {
                            ncvs = cvs.Count;
                            foreach (DBObject obj in cvs)
                            {
                                Curve cur = obj as Curve;
                                if (cur == null)
                                    continue;
                                if ((samelayer) && (cur.Layer != pl.Layer))
                                    continue;

                                // To join at this end of our growing curve, the start point
                                // of the next curve to be processed has to match what we
                                // think is the end of the curve
                                if (cur.StartPoint == ptNext)
                                {
                                    // Set the bulge for the current last vertex
                                    // (before we add the next one)
                                    double bg = cur.BulgeFromCurve(
                                                                cur.EndPoint == ptNext
                                                               );

                                    // The bulge belongs to the vertex that starts the new segment,
                                    // which is the current last vertex. It has to be set before
                                    // the next vertex is appended.
                                    if (bg != 0.0)
                                        pl.SetBulgeAt(
                                                     pl.NumberOfVertices - 1, bg
                                                    );

                                    // Make sure we track the end of our growing curve
                                    if (cur.StartPoint == ptNext)
                                        ptNext = cur.EndPoint;
                                    else
                                        ptNext = cur.StartPoint;

                                    // Add the new vertex, again initialising the bulge
                                    // to zero, to be used if the curve is added later
                                    pl.AddVertexAt(pl.NumberOfVertices, ptNext.Convert2d(plane), 0, 0, 0);
                                    // Remove the processed curve
                                    cvs.Remove(cur);
                                    cur.Dispose();
                                    // Removing from cvs invalidates the foreach enumerator, so the
                                    // scan breaks here. It then restarts from the first curve with
                                    // the new end point.
                                    break;
                                }//if (cur.StartPoint == ptNext)
                            }//  foreach (DBObject obj in cvs)

                        }//while (cvs.Count > ignored && cvs.Count < ncvs)
                        // Reversing turns the polyline's start into its end, so the second pass
                        // can grow the other side with the same append code. The bulges are
                        // reversed along with the vertices.
                        pl.ReverseCurve();
                        ptNext = pl.EndPoint;
                        // Take a second pass through the remaining curves to try to
                        // append the rest to the opposite end of the polyline
                        ncvs = cvs.Count + 1;
                        while (cvs.Count > ignored && cvs.Count < ncvs)
                        {
                            ncvs = cvs.Count;
                            foreach (DBObject obj in cvs)
                            {
                                Curve cur = obj as Curve;
                                if (cur == null)
                                    continue;
                                if ((samelayer) && (cur.Layer != pl.Layer))
                                    continue;
                                if ((cur.StartPoint == ptNext))
                                {
                                  double  bg = cur.BulgeFromCurve(
                                                                cur.EndPoint == ptNext
                                                               );

                                    if (bg != 0.0)
                                        pl.SetBulgeAt(
                                                     pl.NumberOfVertices - 1,
                                                    bg
                                                    );

                                    if (cur.StartPoint == ptNext)
                                        ptNext = cur.EndPoint;
                                    else
                                        ptNext = cur.StartPoint;

                                    pl.AddVertexAt(
                                                     pl.NumberOfVertices,
                                                 ptNext.Convert2d(plane),
                                                 0,
                                                 0,
                                                 0
                                                );

                                    cvs.Remove(cur);
                                    cur.Dispose();
                                    break;
                                }
                            }
                        }
                        // The second reversal restores the direction of the seed curve.
                        pl.ReverseCurve();
                        pl.TransformBy(Matrix3d.PlaneToWorld(plane));
                        // Finally, add the curve to a collection (that we'll eventually
                        // return) and try again
                        BCC.Add(pl);
                        // Only non-curves remain, so no later pass could start another polyline.
                        if (cvs.Count == ignored)
                        {
                            // We didn't process any curves this time, so return now
                            quitLoop = true;
                        }
                    }//if (startCurveIndex >= 0)

                    // If any regions were ignored let's explode their polylines and
                    // add them for subsequent Combine iterations
                    if (ignored > 0 && cvs.Count > 0)
                    {
                        foreach (object obj in cvs.Cast<object>().ToList())
                        {
                            // Regions were counted as ignored above. The polylines GetPolylines
                            // returns for them go straight to the output and are not joined again.
                            Region r = obj as Region;
                            if (r != null)
                            {
                                foreach (DBObject dbo in Curves.GetPolylines(r))
                                {
                                    BCC.Add(dbo);
                                }

                                cvs.Remove(r);
                                r.Dispose();
                            }
                        }
                    }//if (ignored > 0 && cvs.Count > 0)

                    if (cvs.Count == 0 || startCurveIndex < 0)
                    {
                        // We processed all of the curves, so exit
                        quitLoop = true;
                    }

                }//while (quitLoop==false && cvs.Count > 0)
            }//using (plane = new Plane())
            return BCC;
        }//public static DBObjectCollection TryCombineRoute(DBObjectCollection  cvs, bool samelayer)
      
        /// <summary>
        /// Runs the collection version with tol and converts the joined result back to a list of T.
        /// </summary>
        public static List<T> TryCombineOnDirection<T>(this List<T> cvs, double tol = 1e-3) where T : Curve
        {
            return cvs.ToCollection().TryCombineOnDirection(tol).ToList<T>();
        }

        /// <summary>
        /// Explodes the curve and rejoins its pieces by direction, so collinear pieces come back as
        /// single segments.
        /// </summary>
        public static DBObjectCollection TryCombineOnDirection(this Curve pl0)
        {
            return pl0.Explode().TryCombineOnDirection();
        }

        /// <summary>
        /// 尝试按方向合并 try combine cvs on direction
        /// </summary>
        /// <param name="cvs"></param>
        /// <param name="tol">两点间距离判断差异</param>
        /// <returns></returns>
        public static DBObjectCollection TryCombineOnDirection(this DBObjectCollection cvs, double tol = 1e-3)
        {
            // In this method samelayer only switches the co-direction test on, and layers are
            // never compared. It is fixed to true, so a curve is joined only if it runs the same
            // way as the growing polyline within 0.0001.
            bool samelayer = true;
            DBObjectCollection BCC = new DBObjectCollection();
            if (cvs.Count < 2)
            {
                // No need to process less than 2 curves
                return cvs;
            }
            Plane plane = null;
            using (plane = new Plane())
            {
                bool quitLoop = false;
                while (quitLoop == false && cvs.Count > 0)
                {
                    // We'll start by finding the first curve in the collection
                    int open = 0;
                    int ignored = 0;
                    int startCurveIndex = -1;
                    for (int i = 0; i < cvs.Count; i++)
                    {
                        Curve cur = cvs[i] as Curve;
                        if (cur == null)
                        {
                            ignored++;
                            continue;
                        }
                        // If its a valid curve then increment the open count
                        // and save this as a possible start curve
                        if (cur.Closed || (cur.StartPoint.DistanceTo(cur.EndPoint) < tol))
                        {
                            // Just copy closed curves to our collection
                            BCC.Add(cur);
                            cvs.Remove(cur);
                            i--;
                            continue;
                        }
                        else
                        {
                            open++;

                            if (startCurveIndex == -1)
                            {
                                startCurveIndex = i;
                            }
                        }//if (cur.Closed || (cur.StartPoint == cur.EndPoint))
                    }//for (int i = 0; i < cvs.Count; i++)
                    // If we found a start curve we can process it
                    if (startCurveIndex >= 0)
                    {
                        // Get the start curve and create a curve container
                        // (we'll use a polyline)...
                        Curve startcv = (Curve)cvs[startCurveIndex];
                        Polyline pl = new Polyline();
                        // LayerId, linetype and colour are copied from the seed only when they
                        // hold usable values.
                        if (startcv.LayerId != ObjectId.Null)
                        {
                            pl.LayerId = startcv.LayerId;
                        }
                        if (startcv.Linetype != "")
                        {
                            pl.Linetype = startcv.Linetype;
                        }
                        if (startcv.ColorIndex >= 0 && startcv.ColorIndex <= 256)
                        {
                            // ACI 0 is ByBlock and 256 is ByLayer, so this range covers every
                            // index colour.
                            pl.ColorIndex = startcv.ColorIndex;
                        }
                        pl.LinetypeScale = startcv.LinetypeScale;
                        pl.LineWeight = startcv.LineWeight;
                        pl.AddVertexAt(pl.NumberOfVertices, startcv.StartPoint.Convert2d(plane),
                                      startcv.BulgeFromCurve(false), 0, 0);
                        pl.AddVertexAt(pl.NumberOfVertices, startcv.EndPoint.Convert2d(plane), 0, 0, 0);

                        // Eventually we'll reverse the curve if it's connected in
                        // the wrong direction, but we're not there yet

                        // Remove from our collection...
                        cvs.Remove(startcv);

                        // ... and record where its end point is as it is the point we'll
                        // "grow" from
                        Point3d ptNext = startcv.EndPoint;
                        // Any failure reading or setting the layer name is ignored, which leaves
                        // the LayerId set above.
                        try
                        {
                            if (startcv.Layer != "")
                            {
                                pl.Layer = startcv.Layer;
                            }
                        }
                        catch
                        {
                        }
                        // The seed and every curve joined later are disposed, so callers must not
                        // use them after the call.
                        startcv.Dispose();

                        // With the starting curve processed, let's iterate through the
                        // collection until we've added the last curve found
                        int ncvs = cvs.Count + 1;
                        while (cvs.Count > ignored && cvs.Count < ncvs)
                        {
                            ncvs = cvs.Count;
                            foreach (DBObject obj in cvs)
                            {
                                Curve cur = obj as Curve;
                                if (cur == null)
                                    continue;
                                if ((!samelayer) || (cur.IsCodirectionalTo(pl,0.0001)))
                                {
                                    // Ends are matched by 2D distance under tol. A curve may join
                                    // from either of its ends, and differences in Z are ignored.
                                    if ((cur.StartPoint.Dist2d(ptNext) < tol) || (cur.EndPoint.Dist2d(ptNext) < tol))
                                    {
                                        // Set the bulge for the current last vertex
                                        // (before we add the next one)
                                        double bg = cur.BulgeFromCurve(cur.EndPoint.Dist2d(ptNext) < tol
                                                                   );

                                        if (bg != 0.0)
                                            pl.SetBulgeAt(
                                                         pl.NumberOfVertices - 1, bg
                                                        );

                                        // Make sure we track the end of our growing curve
                                        if (cur.StartPoint.Dist2d(ptNext) < tol)
                                            ptNext = cur.EndPoint;
                                        else
                                            ptNext = cur.StartPoint;
                                        // The shared vertex is dropped before the far end is
                                        // added, so co-directional pieces merge into one segment.
                                        // Example: (0,0)-(5,0) followed by (5,0)-(10,0) leaves a
                                        // polyline from (0,0) to (10,0) with only two vertices.
                                        pl.RemoveVertexAt(pl.NumberOfVertices - 1);
                                        // Add the new vertex, again initialising the bulge
                                        // to zero, to be used if the curve is added later
                                        pl.AddVertexAt(pl.NumberOfVertices, ptNext.Convert2d(plane), 0, 0, 0);
                                        // Remove the processed curve
                                        cvs.Remove(cur);
                                        cur.Dispose();
                                        break;
                                    }//if (cur.StartPoint == ptNext)
                                }
                            }//  foreach (DBObject obj in cvs)

                        }//while (cvs.Count > ignored && cvs.Count < ncvs)
                        pl.ReverseCurve();
                        ptNext = pl.EndPoint;
                        // Take a second pass through the remaining curves to try to
                        // append the rest to the opposite end of the polyline
                        ncvs = cvs.Count + 1;
                        while (cvs.Count > ignored && cvs.Count < ncvs)
                        {
                            ncvs = cvs.Count;
                            foreach (DBObject obj in cvs)
                            {
                                Curve cur = obj as Curve;
                                if (cur == null)
                                    continue;
                                if ((!samelayer) || (cur.IsCodirectionalTo(pl, 0.0001)))
                                {
                                    if ((cur.StartPoint.Dist2d(ptNext) < tol) || (cur.EndPoint.Dist2d(ptNext) < tol))
                                    {
                                        double bg = cur.BulgeFromCurve(
                                                                    cur.EndPoint.Dist2d(ptNext) < tol
                                                                   );

                                        if (bg != 0.0)
                                            pl.SetBulgeAt(
                                                         pl.NumberOfVertices - 1,
                                                        bg
                                                        );

                                        if (cur.StartPoint.Dist2d(ptNext) < tol)
                                            ptNext = cur.EndPoint;
                                        else
                                            ptNext = cur.StartPoint;

                                        pl.AddVertexAt(
                                                         pl.NumberOfVertices,
                                                     ptNext.Convert2d(plane),
                                                     0,
                                                     0,
                                                     0
                                                    );

                                        cvs.Remove(cur);
                                        cur.Dispose();
                                        break;
                                    }
                                }
                            }
                        }
                        pl.ReverseCurve();
                        pl.TransformBy(Matrix3d.PlaneToWorld(plane));
                        // Finally, add the curve to a collection (that we'll eventually
                        // return) and try again
                        BCC.Add(pl);
                        if (cvs.Count == ignored)
                        {
                            // We didn't process any curves this time, so return now
                            quitLoop = true;
                        }
                    }//if (startCurveIndex >= 0)

                    if (cvs.Count == 0 || startCurveIndex < 0)
                    {
                        // We processed all of the curves, so exit
                        quitLoop = true;
                    }

                }//while (quitLoop==false && cvs.Count > 0)
            }//using (plane = new Plane())
            return BCC;
        }//public static DBObjectCollection TryCombineOnDirection(DBObjectCollection cvs, double tol=1e-3)

        /// <summary>
        /// The List overload defaults tol to 1e-3, while the collection overload below defaults to
        /// 1e-5.
        /// </summary>
        public static List<T> TryCombine<T>(this List<T> cvs, bool samelayer =false, double tol = 1e-3) where T : Curve
        {
            return cvs.ToCollection().TryCombine(samelayer, tol).ToList<T>();
        }
        /// <summary>
        /// Combine the selected curves into single polyline.
        /// </summary>
        /// <returns></returns>
        public static DBObjectCollection  TryCombine(this DBObjectCollection  cvs, bool samelayer=false,double tol=1e-5)
        {
            // This uses the same two-ended growth as TryCombineRoute, with three differences. Ends
            // match within tol at either end of a curve, points go through To2d without a plane,
            // and joined curves are removed from cvs without being disposed.
            DBObjectCollection BCC = new DBObjectCollection();
            if (cvs.Count < 2)
            {
                // No need to process less than 2 curves
                return cvs;
            }
                
                 bool quitLoop = false;
                 while (quitLoop==false && cvs.Count > 0)
                 {
                     // We'll start by finding the first curve in the collection
                     int open = 0;
                     int ignored = 0;
                     int startCurveIndex = -1;
                     for (int i = 0; i < cvs.Count; i++)
                     {
                         Curve cur = cvs[i] as Curve;
                         if (cur == null)
                         {
                             ignored++;
                             continue;
                         }
                         // If its a valid curve then increment the open count
                         // and save this as a possible start curve
                         if (cur.Closed || (cur.StartPoint.DistanceTo(cur.EndPoint) <tol))
                         {
                             // Just copy closed curves to our collection
                             BCC.Add(cur);
                             cvs.Remove(cur);
                             i--;
                             continue;
                         }
                         else
                         {
                             open++;

                             if (startCurveIndex == -1)
                             {
                                 startCurveIndex = i;
                             }
                         }//if (cur.Closed || (cur.StartPoint == cur.EndPoint))
                     }//for (int i = 0; i < cvs.Count; i++)
                     // If we found a start curve we can process it
                     if (startCurveIndex >= 0)
                     {
                         // Get the start curve and create a curve container
                         // (we'll use a polyline)...
                         Curve startcv = (Curve)cvs[startCurveIndex];
                         Polyline pl = new Polyline();
                         // The new polyline takes the seed's XData, and curves joined later add
                         // none of theirs.
                         if (startcv.XData != null)
                         {
                             pl.XData = startcv.XData;
                         }
                         pl.AddVertexAt(pl.NumberOfVertices, startcv.StartPoint.To2d(),
                                       startcv.BulgeFromCurve(false), 0, 0);
                         pl.AddVertexAt(pl.NumberOfVertices, startcv.EndPoint.To2d(), 0, 0, 0);

                         // Eventually we'll reverse the curve if it's connected in
                         // the wrong direction, but we're not there yet

                         // Remove from our collection...
                         cvs.Remove(startcv);

                         // ... and record where its end point is as it is the point we'll
                         // "grow" from
                         Point3d ptNext = startcv.EndPoint;
                         // Layer, colour and lineweight come from the seed curve only.
                         if (startcv.Layer != "" && startcv.LayerId != ObjectId.Null)
                         {
                             pl.LayerId = startcv.LayerId;
                         }
                         // This is the same ByBlock-to-ByLayer index range as in
                         // TryCombineOnDirection.
                         if (startcv.ColorIndex >= 0 && startcv.ColorIndex <= 256)
                         {
                             pl.ColorIndex = startcv.ColorIndex;
                         }
                         pl.LineWeight = startcv.LineWeight;

                         // With the starting curve processed, let's iterate through the
                         // collection until we've added the last curve found
                         int ncvs = cvs.Count + 1;
                         while (cvs.Count > ignored && cvs.Count < ncvs)
                         {
                             ncvs = cvs.Count;
                             foreach (DBObject obj in cvs)
                             {
                                 Curve cur = obj as Curve;
                                 if (cur == null)
                                     continue;
                                 if ((samelayer) && (cur.Layer !=pl.Layer))
                                     continue;

                                 // To join at this end of our growing curve, the start point
                                 // of the next curve to be processed has to match what we
                                 // think is the end of the curve
                                 if (cur.StartPoint.Equal(ptNext,tol) || cur.EndPoint.Equal(ptNext, tol))
                                 {
                                     // Set the bulge for the current last vertex
                                     // (before we add the next one)
                                     double bg = cur.BulgeFromCurve(
                                                                 cur.EndPoint.Equal(ptNext,tol)
                                                                );

                                     // A curve joined backwards, whose end touches ptNext, gets a
                                     // negated bulge so that its arc still bends the same way when
                                     // walked in reverse.
                                     if (bg != 0.0)
                                         pl.SetBulgeAt(
                                                      pl.NumberOfVertices - 1, bg
                                                     );

                                     // Make sure we track the end of our growing curve
                                     if (cur.StartPoint.Equal(ptNext, tol))
                                         ptNext = cur.EndPoint;
                                     else
                                         ptNext = cur.StartPoint;

                                     // Add the new vertex, again initialising the bulge
                                     // to zero, to be used if the curve is added later
                                     pl.AddVertexAt(pl.NumberOfVertices, ptNext.To2d(), 0, 0, 0);
                                     // Remove the processed curve
                                     cvs.Remove(cur);
                                     break;
                                 }//if (cur.StartPoint == ptNext)
                             }//  foreach (DBObject obj in cvs)

                         }//while (cvs.Count > ignored && cvs.Count < ncvs)
                         pl.ReverseCurve();
                         ptNext = pl.EndPoint;
                         // Take a second pass through the remaining curves to try to
                         // append the rest to the opposite end of the polyline
                         ncvs = cvs.Count + 1;
                         while (cvs.Count > ignored && cvs.Count < ncvs)
                         {
                             ncvs = cvs.Count;
                             foreach (DBObject obj in cvs)
                             {
                                 Curve cur = obj as Curve;
                                 if (cur == null)
                                     continue;
                                 if ((samelayer) && (cur.Layer != pl.Layer))
                                     continue;
                                 if ((cur.StartPoint.Equal(ptNext, tol)) || (cur.EndPoint.Equal(ptNext, tol)))
                                 {
                                     double bg = cur.BulgeFromCurve(
                                                                 cur.EndPoint.Equal(ptNext,tol)
                                                                );

                                     if (bg != 0.0)
                                         pl.SetBulgeAt(
                                                      pl.NumberOfVertices - 1,
                                                     bg
                                                     );

                                     if (cur.StartPoint.Equal(ptNext,tol))
                                         ptNext = cur.EndPoint;
                                     else
                                         ptNext = cur.StartPoint;

                                     pl.AddVertexAt(
                                                      pl.NumberOfVertices,
                                                     ptNext.To2d(),
                                                  0,
                                                  0,
                                                  0
                                                 );

                                     cvs.Remove(cur);
                                     break;
                                 }
                             }
                         }
                         pl.ReverseCurve();
                         
                         // Finally, add the curve to a collection (that we'll eventually
                         // return) and try again
                         BCC.Add(pl);
                         if (cvs.Count == ignored)
                         {
                             // We didn't process any curves this time, so return now
                             quitLoop = true;
                         }
                     }//if (startCurveIndex >= 0)

                     // If any regions were ignored let's explode their polylines and
                     // add them for subsequent Combine iterations
                     if (ignored > 0 && cvs.Count > 0)
                     {
                             foreach (object obj in cvs.Cast<object>().ToList())
                             {
                                 Region r = obj as Region;
                                 if (r != null)
                                 {
                                     // Regions are not joined. The polylines built from them are
                                     // added straight to the output.
                                     BCC.Add(Curves.GetPolylines(r));
                                     cvs.Remove(r);
                                 }
                             }
                     }//if (ignored > 0 && cvs.Count > 0)
                     
                     if (cvs.Count == 0 || startCurveIndex < 0)
                     {
                         // We processed all of the curves, so exit
                         quitLoop = true;
                     }

                 }//while (quitLoop==false && cvs.Count > 0)
            return BCC;
        }//public static DBObjectCollection TryCombine(this DBObjectCollection cvs, bool samelayer, double tol)

        /// <summary>
        /// region to polylines .net接口实现
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public static DBObjectCollection GetPolylines(this Region reg)
        {
            // We're going to return a collection of polylines, exploding
            // nested regions as we come across them
            DBObjectCollection plines = new DBObjectCollection();
            // A null or zero-area region gives an empty collection.
            if (reg == null || reg.Area==0)
            {
                return plines;
            }

            // Nested regions from the explode are expanded recursively. The loose curves are then
            // joined by TryCombine.
            DBObjectCollection datalines = reg.Explode();

            // Let's start by sorting our new objects

            foreach (DBObject e in datalines.Cast<DBObject>().ToList())
            {
                // If it's a region we call the reg function recursively...

                Region r = e as Region;
                if (r != null)
                {

                    datalines.Remove(r);
                    datalines.Add(r.GetPolylines());
                }
            }
            return datalines.TryCombine();
        }//public static DBObjectCollection GetPolylines(this Region reg)

        /// <summary>
        /// This does the same conversion as GetBoundaries, but the segments of non-polyline loops
        /// come back separately instead of being joined.
        /// </summary>
        public static DBObjectCollection From(this Hatch hatch)
        {
            DBObjectCollection dbs = new DBObjectCollection();

            
            Plane plane = hatch.GetPlane();

            int numLoops = hatch.NumberOfLoops;

            for (int n = 0; n < numLoops; n++)
            {
                HatchLoop hl = hatch.GetLoopAt(n);
                if (hl.IsPolyline)
                {
                    Polyline pl = new Polyline();
                    int ind = 0;
                    foreach (BulgeVertex bv in hl.Polyline)
                    {
                        pl.AddVertexAt(ind++, bv.Vertex, bv.Bulge, 0, 0);
                    }
                    dbs.Add(pl);
                }
                else
                {
                    foreach (Curve2d cv in hl.Curves)
                    {
                        LineSegment2d ls = cv as LineSegment2d;
                        CircularArc2d ca = cv as CircularArc2d;
                        EllipticalArc2d ea = cv as EllipticalArc2d;
                        NurbCurve2d nc = cv as NurbCurve2d;

                        if (ls != null)
                        {
                            Line l = new Line(
                                              ls.StartPoint.To3d(),

                                             ls.EndPoint.To3d());

                            dbs.Add(l);
                        }
                        else if (ca != null)
                        {

                            if (ca.IsClosed() || Math.Abs(ca.EndAngle - ca.StartAngle) < 1e-5)
                            {
                                Circle c = new Circle(
                                                      new Point3d(plane, ca.Center), plane.Normal,
                                                      ca.Radius);

                                dbs.Add(c);
                            }
                            else
                            {
                                if (ca.IsClockWise)
                                {
                                    ca = ca.GetReverseParameterCurve() as CircularArc2d;
                                }
                                double ang = new Vector3d(plane, ca.ReferenceVector).AngleOnPlane(plane);
                                double fAngStart = ca.StartAngle + ang;
                                double fAngEnd = ca.EndAngle + ang;
                                Arc arc = new Arc(
                                                 new Point3d(plane, ca.Center), plane.Normal,

                                                 ca.Radius,
                                                 fAngStart, fAngEnd);
                                dbs.Add(arc);
                            }
                        }
                        else if (ea != null)
                        {
                            Ellipse e = new Ellipse(new Point3d(plane, ea.Center),

                                                   plane.Normal,
                                                   new Vector3d(plane, ea.MajorAxis) * ea.MajorRadius,
                                                   ea.MinorRadius / ea.MajorRadius,
                                                   ea.StartAngle, ea.EndAngle);

                            // Set the ellipse parameters after constructing

                            e.GetType().InvokeMember("StartParam",

                                                    BindingFlags.SetProperty,

                                                    null, e, new object[] { ea.StartAngle });

                            e.GetType().InvokeMember("EndParam",

                                                    BindingFlags.SetProperty,

                                                    null, e, new object[] { ea.EndAngle });



                            dbs.Add(e);
                        }
                        else if (nc != null)
                        {
                            if (nc.HasFitData)
                            {
                                NurbCurve2dFitData fd = nc.FitData;

                                using (Point3dCollection p3c = new Point3dCollection())
                                {
                                    foreach (Point2d p2 in fd.FitPoints)
                                        p3c.Add(new Point3d(plane, p2));



                                    Spline spl =

                                        new Spline(p3c, new Vector3d(plane, fd.StartTangent),

                                                   new Vector3d(plane, fd.EndTangent),

                                                   fd.Degree, fd.FitTolerance.EqualPoint);

                                    dbs.Add(spl);
                                }
                            }

                            else

                            {
                                NurbCurve2dData dat = nc.DefinitionData;

                                using (Point3dCollection p3c = new Point3dCollection())

                                {

                                    DoubleCollection kts = new DoubleCollection(dat.Knots.Count);

                                    foreach (Point2d p2 in dat.ControlPoints)

                                        p3c.Add(new Point3d(plane, p2));



                                    foreach (double kt in dat.Knots)

                                        kts.Add(kt);

                                    double period = 0;

                                    Spline spl =

                                        new Spline(dat.Degree, dat.Rational, nc.IsClosed(), nc.IsPeriodic(ref period),

                                                   p3c, kts, dat.Weights,
                                                   dat.Knots.Tolerance, dat.Knots.Tolerance);

                                    dbs.Add(spl);
                                }
                            }
                        }
                    }
                }
            }

            foreach (Entity ent in dbs)
            {
                try
                {
                    ent.Layer = hatch.Layer;
                    ent.ColorIndex = hatch.ColorIndex;
                }
                catch
                {
                }
            }
            return dbs;
        }//public static DBObjectCollection From(this Hatch hatch)
        /// <summary>
        /// 沿点切开多段线,点到线的最近距离为准
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static DBObjectCollection BreakByPoints(DBObject db, Point3dCollection pts)
        {
            // Each point is moved to the nearest point on the curve, without extension, and the
            // curve is split at those parameters. A non-curve input, or a split that throws, gives
            // an empty collection.
            DBObjectCollection BBB = new DBObjectCollection();
            Curve pl = db as Curve;
            if (pl == null)
            {
                return BBB;
            }
            ResultBuffer rbXdata = pl.XData;
            DoubleCollection param = new DoubleCollection();
            foreach (Point3d pt in pts)
            {
                // A point whose projection or parameter cannot be found is skipped.
                try
                {
                    Point3d pt3d = pl.GetClosestPointTo(pt, false);
                    // Exactly equal parameters are added only once.
                    if (!param.Contains(pl.GetParameterAtPoint(pt3d)))
                    {
                        param.Add(pl.GetParameterAtPoint(pt3d));
                    }
                }
                catch
                {

                }
            }
            // GetSplitCurves needs increasing parameters, so they are sorted ascending. Example:
            // points at parameters 1.5 and 0.5 on a two-segment polyline give [0.5, 1.5] and three
            // pieces.
            if (param.Count > 1)
            {
                for (int i = 0; i < param.Count - 1; i++)
                {
                    for (int j = i + 1; j < param.Count; j++)
                    {
                        if (param[i] > param[j])
                        {
                            double s = param[i];
                            param[i] = param[j];
                            param[j] = s;
                        }//if (param[i] > param[j])
                    }//for (int j = i + 1; j < param.Count; j++)
                }//for (int i = 0; i < param.Count-1; i++)
            }//if (param.Count > 1)
            try
            {
                DBObjectCollection dbs = pl.GetSplitCurves(param);
                foreach (object obj in dbs)
                {
                    Entity ent = obj as Entity;
                    if (ent != null)
                    {
                        // Every piece gets the XData of the source curve.
                        if (rbXdata != null)
                        {
                            ent.XData = rbXdata;
                        }//if (rbXdata!=null)
                        BBB.Add(ent);
                    }//if (ent != null)
                }//  foreach (object obj in dbs)
            }//try
            catch
            {

            }//catch
            return BBB;
        }//public static DBObjectCollection BreakByPoints(DBObject db, Point3dCollection pts)
        /// <summary>
        /// 尝试延伸将线的方向上延伸到指定点位置
        /// </summary>
        /// <param name="c"></param>
        /// <param name="p"></param>
        public static bool TryExtend(Curve c, Point3d p)
        {
            // Tries to extend the start to p, then the end. False is returned only when extending
            // the start threw and extending the end succeeded.
            bool extended = true;
            // Not sure if this is necessary, but reduces errors
            try
            {
               // UpgradeOpen applies to a database-resident object opened for read. Any error from
               // it is ignored.
               c.UpgradeOpen();
            }
            catch
            {

            }
            // Try to extend, but not always possible for non-polylines
            try
            {
                c.Extend(true, p);
            }
            catch
            {
                // In such a scenario we can extend on the opposite side
                try
                {
                    c.Extend(false, p);
                    extended = false;
                }
                catch
                {
                    //Ignore errors
                }
            }
            return extended;
        }//public static bool TryExtend(Curve c, Point3d p)
        /// <summary>
        /// 点列表形成线
        /// </summary>
        /// <returns></returns>
        public static Polyline FromVertexs(List<Point3dCollection> ptss)
        {
            // Needs at least two collections. A two-point collection becomes a straight piece. A
            // four-point one becomes an Arc centred on pts[3], with radius to pts[0], running
            // counter-clockwise between the GetAngleTo angles of pts[0] and pts[2]; pts[1] is not
            // read. Collections of other sizes are dropped.
            Polyline pl = null;
            if (ptss.Count > 1)
            {
                DBObjectCollection dbs = new DBObjectCollection();
                foreach (Point3dCollection pts in ptss)
                {
                    if (pts.Count == 2 && pts.Dist(0, 1) > 0)
                    {
                        Polyline pl1 = pts.FromVertexs();
                        dbs.Add(pl1);
                    }
                    else if (pts.Count == 4 && pts.Dist(0, 2) > 0)
                    {
                        Arc arc = new Arc(pts[3], pts[3].DistanceTo(pts[0]), pts[3].GetAngleTo(pts[0]), pts[3].GetAngleTo(pts[2]));
                        dbs.Add(arc);
                    }
                }
                if (dbs.Count > 0)
                {
                    dbs = Curves.TryCombine(dbs);
                }
                if (dbs.Count > 0)
                {
                    // Only the first combined result is returned, and only when it is a Polyline;
                    // otherwise the result is null.
                    pl = dbs[0] as Polyline;
                }
            }
            return pl;
        }//public static Polyline FromVertexs(List<Point3dCollection> ptss)
        /// <summary>
        /// Unlike FromVertexs, this closes the polyline by default.
        /// </summary>
        public static Polyline ToPolyline(this IEnumerable<Point3d> pts, bool closed = true)
        {
            return pts.FromVertexs(closed);
        }
        /// <summary>
        /// 点坐标转换成线或者面
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static Polyline FromVertexs(this IEnumerable<Point3d> pts, bool closed = false)
        {
            // pts is enumerated twice, once by Count and once by foreach, so a lazy sequence runs
            // twice. Fewer than two points give null, and Z is dropped.
            Polyline pl = null;
            if (pts.Count() > 1)
            {
                pl = new Polyline();
                int ind = 0;
                foreach (Point3d pt in pts)
                {
                    pl.AddVertexAt(ind++, new Point2d(pt.X, pt.Y), 0, 0, 0);
                }
                pl.Closed = closed;
            }

            return pl;
        }//public static Polyline FromVertexs(IEnumerable<Point3d> pts, bool closed = false)

        /// <summary>
        /// The Closed flag is never set here, and fewer than two points give null.
        /// </summary>
        public static Polyline FromVertexs(params Point3d[] pts)
        {
            Polyline pl = null;
            if (pts.Length > 1)
            {
                pl = new Polyline();
                int ind = 0;
                foreach (Point3d pt in pts)
                {
                    pl.AddVertexAt(ind++, new Point2d(pt.X, pt.Y), 0, 0, 0);
                }
            }
            return pl;
        }//public static Polyline FromVertexs(params Point3d[] pts)

        public static Polyline FromVertexs(params Point2d[] pts)
        {
            Polyline pl = null;
            if (pts.Length > 1)
            {
                pl = new Polyline(pts.Length);
                int ind = 0;
                foreach (Point2d pt in pts)
                {
                    pl.AddVertexAt(ind++, pt, 0, 0, 0);
                }
            }
            return pl;
        }//public static Polyline FromVertexs(params Point2d[] pts)
        public static Polyline FromVertexs(this Point3dCollection pts)
        {
            Polyline pl = null;
            if (pts.Count > 1)
            {
                pl = new Polyline(pts.Count);
                int ind = 0;

                foreach (Point3d pt in pts)
                {
                    pl.AddVertexAt(ind++, new Point2d(pt.X, pt.Y), 0, 0, 0);
                }
            }
            return pl;
        }//public static Polyline FromVertexs(this Point3dCollection pts)
        /// <summary>
        /// Same as FromVertexs on a Point3dCollection, with the Closed flag added.
        /// </summary>
        public static Polyline ToPolyline(this Point3dCollection pts, bool close = false)
        {
            Polyline pl = null;
            if (pts.Count > 1)
            {
                pl = new Polyline(pts.Count);
                int ind = 0;

                foreach (Point3d pt in pts)
                {
                    pl.AddVertexAt(ind++, new Point2d(pt.X, pt.Y), 0, 0, 0);
                }
                pl.Closed = close;
            }
            return pl;
        }//public static Polyline ToPolyline(this Point3dCollection pts, bool close = false)
        public static Polyline FromVertexs(Point2dCollection pts)
        {
            Polyline pl = null;
            if (pts.Count > 1)
            {
                pl = new Polyline(pts.Count);
                for (int ind = 0; ind < pts.Count; ind++)
                {
                    pl.AddVertexAt(ind, pts[ind], 0, 0, 0);
                }
            }
            return pl;
        }//public static Polyline FromVertexs(Point2dCollection pts)





        /// <summary>
        /// Gives the same result as FromExtents on the same extents.
        /// </summary>
        public static Polyline ToPolyline(this Extents3d ext, bool closed = true)
        {
            return FromExtents(ext.MinPoint, ext.MaxPoint, closed);
        }//public static Polyline ToPolyline(this Extents3d ext,bool closed = true)
        public static Polyline FromExtents(this Extents3d ext, bool closed = true)
        {
            return FromExtents(ext.MinPoint, ext.MaxPoint, closed);
        }//public static Polyline FromExtents(this Extents3d ext,bool closed = true)

        public static Polyline FromExtents(this Point3d MinPoint, Point3d MaxPoint, bool closed = true)
        {
            if (!closed)
            {
                // The open form repeats MinPoint as a fifth vertex so that all four sides are
                // drawn. The closed form uses four vertices and the Closed flag.
                return FromVertexs
                       (
                           MinPoint,
                           new Point3d(MinPoint.X, MaxPoint.Y, 0),
                           MaxPoint,
                           new Point3d(MaxPoint.X, MinPoint.Y, 0),
                           MinPoint
                       );
            }
            // Corners go min, (minX, maxY), max, (maxX, minY). Example: X from 0 to 4 and Y from 0
            // to 3 give (0,0), (0,3), (4,3), (4,0).
            Polyline pl = FromVertexs
                    (
                      MinPoint,
                        new Point3d(MinPoint.X, MaxPoint.Y, 0),
                        MaxPoint,
                          new Point3d(MaxPoint.X, MinPoint.Y, 0)
                    );
            pl.Closed = true;
            return pl;
        }//public static Polyline FromExtents(this Point3d MinPoint, Point3d MaxPoint,bool closed = true)            
        /// <summary>
        /// 将点按曲线的起始点顺序进行排序 sort points on curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="pointsOnCurve"></param>
        /// <returns></returns>
        public static IEnumerable<Point3d> OrderPointsOnCurve(
            this Curve curve,          
            Point3dCollection pointsOnCurve)
        {
            if (curve == null) throw new ArgumentNullException(nameof(curve));
            if (pointsOnCurve == null) throw new ArgumentNullException("input");
          
            // An empty input gives an empty sequence.
            if (pointsOnCurve.Count == 0) return Enumerable.Empty<Point3d>();

            // Exact duplicates are removed, and the rest are ordered by distance from the curve
            // start. The query is lazy, so any exception from GetDistAtPoint surfaces only when
            // the result is enumerated.
            return (from p in pointsOnCurve.Cast<Point3d>().Distinct()
                    orderby curve.GetDistAtPoint(p)
                    select p);
        }//public static IEnumerable<Point3d> OrderPointsOnCurve(this Curve curve, Point3dCollection pointsOnCurve)
        public static DBObjectCollection GetIntersectionCurves(this Curve curve, Entity entity)
        {
            if (curve == null) throw new ArgumentNullException(nameof(curve));
            if (entity == null) throw new ArgumentNullException(nameof(entity));

            Point3dCollection Points = new Point3dCollection();
            // Only points lying on both curves count; neither curve is extended.
            curve.IntersectWith(entity, Intersect.OnBothOperands, Points, IntPtr.Zero, IntPtr.Zero);
            Point3d[] sortedPoints;
            if (Points.Count > 0)
            {
                // GetSplitCurves expects the points in order along the curve, so they are sorted
                // first.
                sortedPoints =OrderPointsOnCurve(curve, Points).ToArray();
                return curve.GetSplitCurves(new Point3dCollection(sortedPoints));
            }
            else
            {
                // No crossing gives an empty collection, not the whole curve.
                return new DBObjectCollection();
            }
        }
        /// <summary>
        /// 曲线的离散分段按照边界曲线进行打断
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="Bound_Curve"></param>
        /// <returns></returns>
        public static DBObjectCollection SplitCurveByCurve(this Curve pl, Curve Bound_Curve)
        {
            DBObjectCollection SplitCurves = new DBObjectCollection();

            // The boundary is cut wherever pl crosses it, which gives the boundary pieces.
            DBObjectCollection dbs = Bound_Curve.GetIntersectionCurves(pl);
            if (dbs.Count == 0) return SplitCurves;
          
            Polyline Longer_Line = null;
            if (dbs.Count > 1)
            {
                // This sorts by length, longest first, reading each piece as a Polyline. With more
                // than one piece, index 1 picks the second longest.
                for (int i = 0; i < dbs.Count - 1; i++)
                {
                    for (int j = i + 1; j < dbs.Count; j++)
                    {
                        Polyline l1 = dbs[i] as Polyline;
                        Polyline l2 = dbs[j] as Polyline;
                        if (l1.Length < l2.Length)
                        {
                            dbs[i] = l2;
                            dbs[j] = l1;
                        }
                    }
                }
                Longer_Line = dbs[1] as Polyline;
            }
            else
            {
                // With a single piece, that piece is used as it is.
                Longer_Line = dbs[0] as Polyline;
            }
            Point3dCollection range = Coords.Get(Longer_Line);
            // pl is cut where it crosses the chosen boundary piece, and each cut piece is then
            // closed along that boundary piece.
            dbs = pl.GetIntersectionCurves(Longer_Line);
            foreach (var obj in dbs)
            {
                Polyline n = obj as Polyline;
                if (range.Count > 2)
                {
                    // range is reversed unless its first point lies within 1e-6 of n's end, so the
                    // appended points continue on from n's end.
                    if (n.EndPoint.DistanceTo(range[0]) > 1e-6)
                    {
                        range = Coords.Reverse(range);
                    }
                    // The first and last boundary points are skipped because they lie at n's ends.
                    // Setting Closed then returns the outline to n's start.
                    for (int i = 1; i < range.Count - 1; i++)
                    {
                        n.AddVertexAt(n.NumberOfVertices, new Point2d(range[i].X, range[i].Y), 0, 0, 0);
                    }
                }
                n.Closed = true;
                SplitCurves.Add(n);
            }

            return SplitCurves;
        }//public static DBObjectCollection SplitCurveByCurve(this Curve pl, Curve Bound_Curve)

        /// <summary>
        /// 添加一个点为线的顶点
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool AddVertex(this Curve cv, Point3d p)
        {
            Polyline PL = cv as Polyline;
            if (PL != null)
            {
                Point3d closestPoint = PL.GetClosestPointTo(p, false);
                double Res = PL.GetParameterAtPoint(closestPoint);
                // Parameter Res falls on segment floor(Res), so inserting at Ceiling(Res) puts p
                // between that segment's two vertices. Example: Res 2.3 inserts at index 3, and a
                // point nearest the start goes in at index 0. The point p itself is added, not its
                // projection, and its Z is dropped.
                PL.AddVertexAt(Res == 0 ? 0 : (int)Math.Ceiling(Res), new Point2d(p.X, p.Y), 0, 0, 0);
            }
            else
            {
                Polyline3d PL3 = cv as Polyline3d;
                if (PL3 != null)
                {
                    Point3d closestPoint = PL3.GetClosestPointTo(p, false);
                    double Res = PL3.GetParameterAtPoint(closestPoint);

                }
            }
            return true;
        }//public static bool AddVertex(this Curve cv, Point3d p)

        /// <summary>
        /// 返回一曲线长
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static double Length(ObjectId id)
        {
            double l = 0;
            // Reads from the active document's database, while Area(ObjectId) reads from the
            // working database. Any failure to open or measure returns 0.
            using (Transaction tr= Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    l = (tr.GetObject(id, OpenMode.ForRead) as Curve).Length();
                    
                }
                catch
                {

                }
                // Nothing was modified, so committing only ends the transaction.
                tr.Commit();
            }
            return l;
        }//public static double Length(ObjectId id)
        /// <summary>
        /// 返回一曲线面积
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static double Area(ObjectId id)
        {
            double l = 0;
            // Any failure to open or measure returns 0.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    DBObject db = tr.GetObject(id, OpenMode.ForRead);
                    l = Area(db);
                }
                catch
                {

                }
                tr.Commit();
            }
            return l;
        }//public static double Area(ObjectId id)

        public static double Area(DBObject db)
        {
            // Objects that are neither curves nor regions have area 0.
            if (db == null) return 0;
            var c = db as Curve;
            if (c != null)
            {
                return c.Area;
            }
            var r = db as Region;
            if (r != null)
            {
                return r.Area;
            }
            return 0;
        }//end of public static double Area(DBObject db)


        /// <summary>
        /// 返回曲线长度
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        public static double Length(this Curve cv)
        {
            if (cv == null) return 0;
            // These are exact type checks, so subclasses of these types fall through to the later
            // branches.
            if (cv.GetType() == typeof(Line))
            {
                return (cv as Line).Length;
            }
            else if (cv.GetType() == typeof(Polyline))
            {
                return (cv as Polyline).Length;
            }
            else if (cv.GetType() == typeof(Polyline2d))
            {
                return (cv as Polyline2d).Length;
            }
            else if (cv.GetType() == typeof(Polyline3d))
            {
                return (cv as Polyline3d).Length;
            }
            else if (cv.GetType() == typeof(Arc))
            {
                return (cv as Arc).Length;
            }
            else if (cv.GetType() == typeof(Circle))
            {
                // Circle length is 2πr; for radius 2 that is about 12.566.
                return (cv as Circle).Radius * 2 * Math.PI;
            }
            else if (cv is Circle cr)
            {
                // Only subclasses of Circle reach here, since the exact type test above does not
                // match them.
                return cr.Radius * Math.PI * 2;
            }
            else
            {
                // Other curves measure the distance between their start and end parameters.
                double s = cv.GetDistanceAtParameter(cv.StartParam);
                return cv.GetDistanceAtParameter(cv.EndParam) - s;
            }
        }//public static double Length(this Curve cv)
        /// <summary>
        /// 求夹角的内角
        /// </summary>
        /// <param name="cv1"></param>
        /// <param name="cv2"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static double InternalAngle(Curve cv1, Curve cv2, Point3d pt)
        {
            // Folds the difference between the two direction angles into the range 0..π. Example:
            // 350° and 10° differ by 340°, which folds to 20°.
            double a1 = AngleAtPoint(cv1, pt), a2 = AngleAtPoint(cv2, pt);
            double ang = Math.Abs(a1 - a2);
            if (ang > Math.PI)
            {
                ang = 2 * Math.PI - ang;
            }
            return ang;
        }//public static double InternalAngle(Curve cv1,Curve cv2, Point3d pt)
        /// <summary>
        /// 找曲线在点处的切线正方向夹角 指向为点到切点的方向 左侧为180~360 右侧为0~180
        /// </summary>
        /// <param name="cur"></param>
        /// <param name="pt"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static double AngleAtPoint(Curve cur, Point3d pt, double tolerance = 1e-6)
        {
            double ang = 0;
            try
            {
                // pd is the distance along the curve to the point nearest pt. The direction comes
                // from a probe point one tolerance further along. Within 2 * tolerance of the end
                // the probe steps back instead, so the angle then points toward the start.
                double pd = cur.GetDistAtPoint(cur.GetClosestPointTo(pt, false));
                double dist = 0;
                Point3d tp = pt;
                if (pd < cur.GetDistAtPoint(cur.EndPoint) - 2 * tolerance)
                {
                    dist = pd + tolerance;
                    tp = cur.GetPointAtDist(dist);
                }//if (pd < cur.GetDistAtPoint(cur.EndPoint) - 2 * tolerance)
                else
                {
                    dist = Math.Max(pd - tolerance, cur.GetDistAtPoint(cur.StartPoint));
                    tp = cur.GetPointAtDist(dist);
                }
                // The angle is taken from pt itself, not from its projection, so pt is expected to
                // lie on the curve.
                ang = Coords.Angle2d(pt, tp);
            }
            catch(Exception ex)
            {
                // Errors are logged and 0 is returned, the same value as a real angle of 0.
                EDs.Princ("ee=" + ex.Message + " cur:" + cur.StartPoint.ToString() + " " + cur.EndPoint.ToString(),"");
            }
            return ang;
        }//public static double AngleAtPoint(Curve cur, Point3d pt, double tolerance=1e-6)
        /// <summary>
        /// 一段曲线上的线段在顶点上方向角
        /// </summary>
        /// <param name="cur"></param>
        /// <param name="vert"></param>
        /// <returns></returns>
        public static double AngleOfSegment(Curve cur, Point3d vert)
        {
            // Segment k spans parameters k to k+1, as on a Polyline. At the start the first
            // segment is used, at the end the last one, and elsewhere the segment holding the
            // parameter. Example: 2.4 uses the points at parameters 2 and 3, and an interior
            // vertex at 2.0 gives the segment after it.
            double param = cur.GetParameterAtPoint(cur.GetClosestPointTo(vert, false)), p1, p2;
            if (param == cur.StartParam)
            {
                p1 = param;
                p2 = param + 1;
            }
            else if (param == cur.EndParam)
            {
                p2 = param;
                p1 = p2 - 1;
            }
            else
            {
                p1 = Math.Floor(param);
                p2 = p1 + 1;
            }
            return Coords.Angle2d(cur.GetPointAtParameter(p1), cur.GetPointAtParameter(p2));
        }//public static double AngleOfSegment(Curve cur, Point3d vert)
        /// <summary>
        /// 两曲线是否有交点
        /// </summary>
        /// <param name="db1"></param>
        /// <param name="db2"></param>
        /// <param name="itype"></param>
        /// <returns></returns>
        public static bool IntersectP(this DBObject db1, DBObject db2, Intersect itype = Intersect.OnBothOperands)
        {
            // True for any intersection of the given type; non-entities never intersect.
            return Intersects(db1, db2, itype).Count > 0;
        }//public static bool IntersectP(this DBObject db1, DBObject db2, Intersect itype)
        public static bool IntersectP(this DBObject db, DBObjectCollection dbs, Intersect itype)
        {
            bool b = false;
            foreach (DBObject db1 in dbs)
            {
                // The collection member is passed first, so with ExtendThis it is the member, not
                // db, that is extended.
                b = IntersectP(db1, db, itype);
                if (b)
                {
                    break;   //used for break!
                }
            }
            return b;
        }//public static bool IntersectP(this DBObject db, DBObjectCollection dbs, Intersect itype)
        /// <summary>
        /// 相交曲线编号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dbs"></param>
        /// <param name="itype"></param>
        /// <returns></returns>
        public static int IntersectWhere(this DBObject db, DBObjectCollection dbs, Intersect itype)
        {
            // Returns the index of the first member that intersects db, or -1 when none does.
            int ind = 0;
            foreach (DBObject db1 in dbs)
            {
                if (IntersectP(db1, db, itype))
                {
                    return ind;
                }
                ind++;
            }
            return -1;
        }//public static int IntersectWhere(this DBObject db, DBObjectCollection dbs, Intersect itype)
        /// <summary>
        /// 两曲线交点
        /// </summary>
        /// <param name="db1"></param>
        /// <param name="db2"></param>
        /// <param name="itype"></param>
        /// <returns></returns>
        public static Point3dCollection Intersects(this DBObject db1, DBObject db2, Intersect itype = Intersect.OnBothOperands)
        {
            // A non-entity on either side gives an empty collection.
            Point3dCollection p3d = new Point3dCollection();
            Entity ent1 = db1 as Entity;
            if (ent1 != null)
            {
                Entity ent2 = db2 as Entity;
                if (ent2 != null)
                {
                    ent1.IntersectWith(ent2,
                                      itype, 
                                      p3d, 
                                      (IntPtr)0, 
                                      (IntPtr)0);
                }
            }
            return p3d;
        }//public static Point3dCollection Intersects(this DBObject db1, DBObject db2, Intersect itype = Intersect.OnBothOperands)
        /// <summary>
        /// 两曲线是否可能相交 按中点距离与长度判断
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static bool CanIntersectsWith(this Curve c1, Curve c2, double tol = 0.51)
        {
            // This is a cheap filter before IntersectWith. Pairs whose MiddleCenter points are at
            // least 0.51 times their summed lengths apart are treated as not meeting. Example:
            // lengths 10 and 4 give a limit of 7.14.
            return c1.MiddleCenter().DistanceTo(c2.MiddleCenter()) < tol * (Length(c1) + Length(c2));
        }//public static bool CanIntersectsWith(this Curve c1, Curve c2, double tol = 0.51)
        /// <summary>
        /// 一个线集合彼此相交情况判断
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Point3dCollection Intersects(this DBObjectCollection dbs, double tol = 1e-3)
        {
            Point3dCollection points = new Point3dCollection();
            // Each pair is tested once, and a point within tol of one already found is not added
            // again.
            for (int i = 0; i < dbs.Count - 1; i++)
            {
                for (int j = i + 1; j < dbs.Count; j++)
                {
                    Curve cv1 = dbs[i] as Curve;
                    Curve cv2 = dbs[j] as Curve;
                    if (cv1.CanIntersectsWith(cv2))
                    {
                        foreach (Point3d pt in cv1.IntersectWith(cv2, tol))
                        {                            
                            if (!points.Contains(pt,tol))
                            {
                                points.Add(pt);
                            }
                        }
                    }//if (cv1.CanIntersectsWith(cv2))
                }
            }//end of for (int i = 0; i < dbs.Count - 1; i++)
            return points;
        }//public static Point3dCollection Intersects(this DBObjectCollection dbs)
        /// <summary>
        /// 一个线集合彼此相交情况判断
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Point3dCollection Intersects(this List<Curve> dbs, double tol = 1e-3)
        {
            Point3dCollection points = new Point3dCollection();
            for (int i = 0; i < dbs.Count - 1; i++)
            {
                for (int j = i + 1; j < dbs.Count; j++)
                {
                    Curve cv1 = dbs[i];
                    Curve cv2 = dbs[j];
                    // Uses the same filter as CanIntersectsWith with its default factor of 0.51.
                    if (cv1.MiddleCenter().DistanceTo(cv2.MiddleCenter()) < 0.51 * (Length(cv1) + Length(cv2)))
                    {
                        foreach (Point3d pt in cv1.IntersectWith(cv2, tol))
                        {
                            if (!points.Contains(pt, tol))
                            {
                                points.Add(pt);
                            }
                        }
                    }
                }
            }//end of for (int i = 0; i < dbs.Count - 1; i++)
            return points;
        }//public static Point3dCollection Intersects(this List<Curve> dbs)
        /// <summary>
        /// 单个db对象与一个集合相交情况判断
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dbs"></param>
        /// <param name="itype"></param>
        /// <returns></returns>
        public static Point3dCollection Intersects(this DBObject db, DBObjectCollection dbs, Intersect itype = Intersect.OnBothOperands)
        {
            Point3dCollection p3d = new Point3dCollection();
            foreach(DBObject d in dbs)
            {
                Maths.AddTo(ref p3d, Intersects(db, d, itype), true);
            }
            return p3d;
        }//public static Point3dCollection Intersects(this DBObject db, DBObjectCollection dbs,Intersect itype)
        public static List<Point3d> Intersects<T>(this DBObject db, List<T> dbs, Intersect itype = Intersect.OnBothOperands) where T:DBObject
        {
            List<Point3d> p3d = new List<Point3d>();
            foreach (T d in dbs)
            {
                DBObject obj = d as DBObject;
                p3d.Add(Intersects(db, obj, itype).ToList());
            }
            return p3d;
        }//public static List<Point3d> Intersects(this DBObject db, List<DBObject> dbs, Intersect itype = Intersect.OnBothOperands)
        /// <summary>
        /// 两物体相交情况得二物体相交点
        /// </summary>
        /// <param name="db1"></param>
        /// <param name="db2"></param>
        /// <param name="itype"></param>
        /// <returns></returns>
        public static object FirstIntersects(this DBObject db1, DBObject db2, Intersect itype = Intersect.OnBothOperands)
        {
            // Returns a boxed Point3d or null, so callers have to test for null before unboxing.
            Point3dCollection p3dc = Intersects(db1, db2, itype);
            if (p3dc != null && p3dc.Count > 0)
            {
                // In an extension mode, the point nearest the unextended curve wins, which is the
                // point needing the least extension. That curve is db1 for ExtendThis and db2 for
                // ExtendArgument.
                if (itype == Intersect.ExtendThis || itype == Intersect.ExtendArgument)
                {
                    Curve cur = (itype == Intersect.ExtendThis ? db1 : db2) as Curve;
                    if (cur != null)
                    {
                        Point3d p = p3dc[0];
                        double dist = p.DistanceTo(cur.GetClosestPointTo(p, false));
                        foreach (Point3d p3 in p3dc)
                        {
                            if (p3.DistanceTo(cur.GetClosestPointTo(p3, false)) < dist)
                            {
                                p = p3;
                                dist = p.DistanceTo(cur.GetClosestPointTo(p, false));
                            }//if(p3.DistanceTo(cur.GetClosestPointTo(p3, false))<dist)
                        }
                        return p;
                    }//if (cur != null)
                }//if (itype == Intersect.ExtendThis || itype == Intersect.ExtendArgument)
                // Otherwise the first point IntersectWith reported is returned.
                return p3dc[0];
            }
            return null;
        }//public static object FirstIntersects(this DBObject db1, DBObject db2, Intersect itype)
        /// <summary>
        /// 偏移一条线 尝试单偏再偏靠近目标点那一侧
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Curve TryOffset(this Curve cv, Point3d p)
        {
            // Offsets by the distance from p on both sides and keeps the result nearer p. When p
            // lies within 0.0001 of the curve, or either side fails, a clone is returned.
            Curve res = cv.Clone() as Curve;
            double dist = cv.MinDist(p,false);
            if (dist > 0.0001)
            {
                Curve c1 = cv.TryOffset(dist), c2 = cv.TryOffset(-dist);
                if (c1 != null && c2 != null)
                {
                    res = c1;
                    if (c2.MinDist(p,false) < c1.MinDist(p,false))
                    {
                        res = c2;
                    }
                }//if (c1 != null && c2 != null)
            }//if (dist > 0.0001)
            return res;
        }//public static Curve TryOffset(this Curve cv, Point3d p)
        /// <summary>
        /// 偏移一条线 尝试单偏再偏靠近目标点那一侧
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="d"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Curve TryOffset(this Curve cv, double d, Point3d p)
        {
            // Only a positive d is used. A d up to 0.0001, including any negative d, returns a
            // clone.
            Curve res = cv.Clone() as Curve;
            if (d > 0.0001)
            {
                Curve c1 = cv.TryOffset(d), c2 = cv.TryOffset(-d);
                if (c1 != null && c2 != null)
                {
                    res = (c2.MinDist(p,false) < c1.MinDist(p,false) ?c2:c1);
                }//if (c1 != null && c2 != null)
                else
                {
                    EDs.WriteLine("TryOffset: fail at d=" + d.ToString() + " " + p.ToString(), "");
                }
            }//if (d > 0.0001)
            return res;
        }//public static Curve TryOffset(this Curve cv, double d, Point3d p)
        /// <summary>
        /// 偏移一条线 尝试单偏如果得到线更长则再偏一次
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Curve TryOffset(this Curve cv, double offset)
        {
            // Sign rule: a positive offset should give a larger area and a negative one a smaller
            // area, whatever the curve's direction. Example: a 10 x 10 square with offset 1 should
            // give area 144; if GetOffsetCurves gives 64, the offset is redone with -1.
            if (Math.Abs(offset) < 1e-4 || cv.Length().Eq(1e-10, 1e-1))
            {
                // A near-zero offset or a near-zero-length curve returns an unchanged clone.
                return cv.Clone() as Curve;//原始曲线是0，偏之后得到的还是0
            }
            double ar = cv.Area;
            DBObjectCollection dbs = cv.GetOffsetCurves(offset);
           
            Curve curOffset = null;
            if (dbs.Count > 0)
            {
                curOffset = dbs[0] as Curve;
            }
            else
            {
                // When the requested side gives nothing, the opposite sign is tried before the
                // area check.
                dbs = cv.GetOffsetCurves(-offset);
                if (dbs.Count > 0)
                {
                    curOffset = dbs[0] as Curve;
                }
            }
            if (curOffset != null)
            {
                if (offset < 0)
                {
                    if (curOffset.Area > ar)
                    {
                        dbs = cv.GetOffsetCurves(-offset);
                        if (dbs.Count > 0)
                        {
                            curOffset = dbs[0] as Curve;
                            return curOffset;
                        }
                    }
                    else
                    {
                        return curOffset;
                    }
                }
                else
                {
                    if (curOffset.Area < ar)
                    {
                        dbs = cv.GetOffsetCurves(-offset);
                        if (dbs.Count > 0)
                        {
                            curOffset = dbs[0] as Curve;
                            return curOffset;
                        }
                    }
                    else
                    {
                        return curOffset;
                    }
                }
            }
            // Returns null when no offset curve is produced.
            return null;
        }//public static Curve TryOffset(this Curve cv, double offset)
        /// <summary>
        /// 偏移一条线 尝试单偏如果得到线更长则再偏一次
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Curve GetFirstOffsetCurve(this Curve cv, double offset)
        {
            // Same as TryOffset but without the length check, so short curves are offset too.
            if (Math.Abs(offset) < 1e-4)
            {
                return cv.Clone() as Curve;//原始曲线是0，偏之后得到的还是0
            }
            double ar = cv.Area;
            DBObjectCollection dbs = cv.GetOffsetCurves(offset);

            Curve curOffset = null;
            if (dbs.Count > 0)
            {
                curOffset = dbs[0] as Curve;
            }
            else
            {
                dbs = cv.GetOffsetCurves(-offset);
                if (dbs.Count > 0)
                {
                    curOffset = dbs[0] as Curve;
                }
            }
            if (curOffset != null)
            {
                if (offset < 0)
                {
                    if (curOffset.Area > ar)
                    {
                        dbs = cv.GetOffsetCurves(-offset);
                        if (dbs.Count > 0)
                        {
                            curOffset = dbs[0] as Curve;
                            return curOffset;
                        }
                    }
                    else
                    {
                        return curOffset;
                    }
                }
                else
                {
                    if (curOffset.Area < ar)
                    {
                        dbs = cv.GetOffsetCurves(-offset);
                        if (dbs.Count > 0)
                        {
                            curOffset = dbs[0] as Curve;
                            return curOffset;
                        }
                    }
                    else
                    {
                        return curOffset;
                    }
                }
            }
            return null;
        }//public static Curve GetFirstOffsetCurve(this Curve cv, double offset)

        /// <summary>
        /// 按给出的步长分点 divid points
        /// </summary>
        /// <param name="input"></param>
        /// <param name="mind"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static Point3dCollection DividePts(this Curve input,double mind = 0.1, double number = 10)
        {
            // Only Polyline, Polyline2d and Line inputs give points; any other curve gives an
            // empty collection.
            Point3dCollection pts = new Point3dCollection();
            Polyline pl = input as Polyline;
            if (pl != null)
            {
                int n = pl.NumberOfVertices;

                pts.Add(pl.GetPoint3dAt(0));

                double param = pl.GetParameterAtDistance(0);
                if (n > 1)
                {
                    for (int i = 1; i < n; i++)
                    {
                        double dist;
                        // Straight segments add only their end vertex, while arc segments are
                        // sampled along their length.
                        if (pl.GetBulgeAt(i - 1) == 0)
                        {
                            pts.Add(pl.GetPoint3dAt(i));
                        }
                        else
                        {
                            dist = pl.GetDistanceAtParameter(param);
                            double distnext = pl.GetDistanceAtParameter(param + 1) - pl.GetDistanceAtParameter(param);
                            // The step is mind, or the segment length divided by number when mind
                            // is negative. Example: length 1.0 with mind 0.3 adds points at 0.3,
                            // 0.6 and 0.9, then the vertex; mind -1 with number 4 steps by 0.25. A
                            // mind of 0 never advances s.
                            double mi = (mind < 0 ? distnext / number : mind);
                          
                            for (double s = mi; s < distnext; s += mi)
                            {
                                pts.Add(pl.GetPointAtDist(dist + s));
                            }
                            pts.Add(pl.GetPoint3dAt(i));
                        }
                        param++;

                    }//end of for (int i = 1; i < n; i++)
                    // The closing segment of a closed polyline is sampled the same way and ends
                    // back at vertex 0.
                    if (pl.Closed)
                    {
                        if (pl.GetBulgeAt(n - 1) == 0)
                        {
                            pts.Add(pl.GetPoint3dAt(0));
                        }
                        else
                        {
                            double dist = pl.GetDistanceAtParameter(param);
                            double distnext = pl.GetDistanceAtParameter(param + 1) - pl.GetDistanceAtParameter(param);
                            double mi = (mind < 0 ? distnext / number : mind);
                            for (double s = mi; s < distnext; s += mi)
                            {
                                pts.Add(pl.GetPointAtDist(dist + s));
                            }
                            pts.Add(pl.GetPoint3dAt(0));
                        }
                    }
                }//if (n > 1)
            }//if (pl != null)
            else
            {
                Polyline2d poly = input as Polyline2d;
                if (poly != null)
                {
                    Polyline pl1 = new Polyline();
                    ObjectId oid = ObjectId.Null;
                    // A clone is converted, so the input Polyline2d is left untouched. The
                    // converted result is then sampled as a Polyline.
                    poly = poly.Clone() as Polyline2d;
                    if (poly.ObjectId == ObjectId.Null)
                    {
                        oid = SS.ToDatabase(poly);
                    }
                    pl1.ConvertFrom(poly, false);
                    oid.Delete();
                    return DividePts(pl1, mind, number);
                }
                else
                {
                    Line ln = input as Line;
                    if (ln != null)
                    {
                        // A line gives only its two end points.
                        pts.Add( ln.StartPoint, ln.EndPoint);
                    }
                }
            }
            return pts;
        }//public static Point3dCollection DividePts(this Curve input, double mind, double number)
        /// <summary>
        /// 按给出的步长分段 divid 
        /// </summary>
        /// <param name="input"></param>
        /// <param name="mind"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static Polyline Divide(this Curve input, double mind = 0.1, double number = 10)
        {
            Point3dCollection c = DividePts(input, mind, number);
            // An empty point set gives null.
            if (c.Count <= 0) return null;
            return c.FromVertexs();
        }

        /// <summary>
        /// 以此曲线中心线向外偏离得到覆盖此曲线的外线
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Polyline ToPolylineOutside(this Curve cv, int tol = 5)
        {
            // Each arc segment is cut into tol sub-arcs by parameter, and each sub-arc is replaced
            // by the point where the tangents at its two ends meet, which lies outside the arc.
            // Straight segments keep only their vertices. Example: tol 5 gives steps of 0.2 and
            // five extra points per arc.
            Polyline2d poly2 = cv as Polyline2d;
            if (poly2 != null)
            {
                List<Point3d> pts = new List<Point3d>() { };
                // Enumerating the Polyline2d may yield Vertex2d objects or ObjectIds, so both
                // forms are handled.
                foreach (var obj in poly2)
                {
                    Vertex2d vx = null;
                    if (obj is Vertex2d)
                    {
                        vx = obj as Vertex2d;
                    }//if (obj is Vertex2d)
                    else
                    {
                        vx = ((ObjectId)obj).Clone() as Vertex2d;
                    }
                    // A vertex that cannot be read as a Vertex2d makes the whole result null.
                    if (vx == null) return null;
                    Point3d p = vx.Position;
                    pts.Add(p);
                    double param = poly2.GetParameterAtPoint(p);
                    if (!vx.Bulge.Eq(0, 1e-5))
                    {
                        double step = 1.0 / tol;
                        for (int i = 0; i < tol; i++)
                        {
                            // On the last sub-arc both ends move 1e-5 inward, which keeps p2 off
                            // the next vertex.
                            Point3d p1 = poly2.GetPointAtParameter(
                                                ((param + step * i) + (i == tol - 1 ? 1e-5 : 0)).Round(5));
                            Vector3d dr = poly2.GetFirstDerivative(p1);
                            Vector3d v1 = dr.GetNormal();
                            Point3d p2 = poly2.GetPointAtParameter(
                                                     ((param + step * (i + 1)) + (i == tol - 1 ? -1e-5 : 0)).Round(5));
                            dr = poly2.GetFirstDerivative(p2);
                            Vector3d v2 = -dr.GetNormal();
                            Point3d pt12 = Coords.Intersect(p1, p1 + v1, p2, p2 + v2);
                            pts.Add(pt12);
                        }
                    }//if (!vx.Bulge.Eq(0))
                }
                // ToPolyline closes the result by default.
                return pts.ToPolyline();
            }//if (poly2 != null)
            else
            {
                Polyline poly = cv as Polyline;
                if (poly != null)
                {
                    List<Point3d> pts = new List<Point3d>() { };                    
                    for(int i = 0; i < poly.NumberOfVertices; i++)
                    {
                        Point3d p = poly.GetPoint3dAt(i);
                        pts.Add(p);
                        double param = poly.GetParameterAtPoint(p);
                        // Vertices are walked up to the last one, so a closed polyline's closing
                        // arc is expanded too.
                        if (!poly.GetBulgeAt(i).Eq(0, 1e-5))
                        {
                            double step = 1.0 / tol;
                            for (int j = 0; j < tol; j++)
                            {
                                Point3d p1 = poly.GetPointAtParameter(
                                                    ((param + step * j) + (j == tol - 1 ? 1e-5 : 0)).Round(5));
                                Vector3d dr = poly.GetFirstDerivative(p1);
                                Vector3d v1 = dr.GetNormal();
                                Point3d p2 = poly.GetPointAtParameter(
                                                         ((param + step * (j + 1)) + (j == tol - 1 ? -1e-5 : 0)).Round(5));
                                dr = poly.GetFirstDerivative(p2);
                                Vector3d v2 = -dr.GetNormal();
                                Point3d pt12 = Coords.Intersect(p1, p1 + v1, p2, p2 + v2);
                                pts.Add(pt12);
                            }
                        }//if (!poly.GetBulgeAt(i).Eq(0))
                    }                    
                    return pts.ToPolyline();
                }//if (poly != null)
            }
            return null;
        }//public static Polyline ToPolylineOutside(this Curve cv)
        /// <summary>
        /// 以此曲线中心线向内逼近得到覆盖此曲线的内线
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Polyline ToPolylineInside(this Curve cv,int tol = 5)
        {
            // Same construction as ToPolylineOutside, but without the 1e-5 nudge on the last
            // sub-arc, so that sub-arc's p2 lies on the next vertex.
            Polyline2d poly2 = cv as Polyline2d;
            if (poly2 != null)
            {
                List<Point3d> pts = new List<Point3d>() { };
                foreach (var obj in poly2)
                {
                    Vertex2d vx = null;
                    if (obj is Vertex2d)
                    {
                        vx = obj as Vertex2d;
                    }//if (obj is Vertex2d)
                    else
                    {
                        vx = ((ObjectId)obj).Clone() as Vertex2d;
                    }
                    if (vx == null) return null;
                    Point3d p = vx.Position;
                    pts.Add(p);
                    double param = poly2.GetParameterAtPoint(p);
                    if (!vx.Bulge.Eq(0, 1e-5))
                    {
                        double step = 1.0 / tol;
                        for (int i = 0; i < tol; i++)
                        {
                            Point3d p1 = poly2.GetPointAtParameter(
                                                ((param + step * i) + 0).Round(5));
                            Vector3d dr = poly2.GetFirstDerivative(p1);
                            Vector3d v1 = dr.GetNormal();
                            Point3d p2 = poly2.GetPointAtParameter(
                                                     ((param + step * (i + 1)) + 0).Round(5));
                            dr = poly2.GetFirstDerivative(p2);
                            Vector3d v2 = -dr.GetNormal();
                            Point3d pt12 = Coords.Intersect(p1, p1 + v1, p2, p2 + v2);
                            pts.Add(pt12);
                        }
                    }//if (!vx.Bulge.Eq(0))
                }
                return pts.ToPolyline();
            }//if (poly2 != null)
            else
            {
                Polyline poly = cv as Polyline;
                if (poly != null)
                {
                    List<Point3d> pts = new List<Point3d>() { };
                    for (int i = 0; i < poly.NumberOfVertices; i++)
                    {
                        Point3d p = poly.GetPoint3dAt(i);
                        pts.Add(p);
                        double param = poly.GetParameterAtPoint(p);
                        if (!poly.GetBulgeAt(i).Eq(0, 1e-5))
                        {
                            double step = 1.0 / tol;
                            for (int j = 0; j < tol; j++)
                            {
                                Point3d p1 = poly.GetPointAtParameter(
                                                    ((param + step * j) + 0).Round(5));
                                Vector3d dr = poly.GetFirstDerivative(p1);
                                Vector3d v1 = dr.GetNormal();
                                Point3d p2 = poly.GetPointAtParameter(
                                                         ((param + step * (j + 1)) +0).Round(5));
                                dr = poly.GetFirstDerivative(p2);
                                Vector3d v2 = -dr.GetNormal();
                                Point3d pt12 = Coords.Intersect(p1, p1 + v1, p2, p2 + v2);
                                pts.Add(pt12);
                            }
                        }//if (!poly.GetBulgeAt(i).Eq(0))
                    }
                    return pts.ToPolyline();
                }//if (poly != null)
            }
            return null;
        }//public static Polyline ToPolylineInside(this Curve cv)
    }//end of class Curves
}//namespace lorlaVik.AutoCad
