/*
 * Extension methods that read a ZwCAD region's plane and 3D centroid, combine regions with boolean
 * operations, build regions from hatches, curves or points, and turn a region back into curves.
 * GetPlane and Centroid3d explode the region to get a starting plane, which AreaProperties then
 * refines. Union, Subtract and Intersect change the receiving region in place, while GetUnion and
 * GetIntersection work on a clone; each boolean step gets a clone of its operand and skips null or
 * zero-area ones. The ToRegion overloads feed curves into Region.CreateFromCurves and merge
 * several results with GetUnion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class RegionExtensions
    {
        /// <summary>
        /// Uses the first exploded curve's plane as the starting coordinate system for
        /// AreaProperties, which writes the region's own origin and axes back through the ref
        /// arguments. If nothing is exploded or the first entity is not a curve, a default Plane is
        /// returned.
        /// </summary>
        public static Plane GetPlane(this Region reg)
        {
            var entities = reg.Explode();
            if (entities.Count ==0)
            {
                return new Plane();
            }
            if (!(entities[0] is Curve curve))
            {
                return new Plane();
            }
            var pln_Ori = curve.GetPlane().GetCoordinateSystem();
            var ori = pln_Ori.Origin;
            var vec1 = pln_Ori.Xaxis;
            var vec2 = pln_Ori.Yaxis;
            // The returned area properties are ignored here; only the origin and axes written back
            // are used.
            reg.AreaProperties(ref ori, ref vec1, ref vec2);
            return new Plane(ori, vec1, vec2);
        }
        /// <summary>
        /// AreaProperties gives the centroid as a 2D point in the plane it returns, so
        /// EvaluatePoint maps it to world coordinates. The fallback returns Point3d.Origin, which
        /// cannot be told apart from a real centroid at the origin.
        /// </summary>
        public static Point3d Centroid3d(this Region reg)
        {
            var entities = reg.Explode();
            if (entities.Count == 0)
            {
                return Point3d.Origin;
            }
            if (!(entities[0] is Curve curve))
            {
                return Point3d.Origin;
            }
            var pln_Ori = curve.GetPlane().GetCoordinateSystem();
            var ori = pln_Ori.Origin;
            var vec1 = pln_Ori.Xaxis;
            var vec2 = pln_Ori.Yaxis;
            var rap = reg.AreaProperties(ref ori, ref vec1, ref vec2);
            var pln = new Plane(ori, vec1, vec2);
            return pln.EvaluatePoint(rap.Centroid);
        }
        /// <summary>
        /// Returns null when no region is non-null with positive area. Otherwise the first such
        /// region is cloned, so no input region is changed, and the remaining regions are united
        /// into the clone. The sequence is enumerated more than once.
        /// </summary>
        public static Region GetUnion(this IEnumerable<Region> rgs)
        {
            if (!rgs.Any(x => x != null && x.Area > 0 ))
            {
                return null;
            }
            var reT = rgs.FirstOrDefault(x => x != null && x.Area > 0).Clone() as Region;
            reT.Union(rgs.Skip(1));
            return reT;
        }
        /// <summary>
        /// Intersects a clone of _rg with each usable region, leaving _rg itself unchanged. Null or
        /// zero-area operands are skipped rather than emptying the result.
        /// </summary>
        public static Region GetIntersection(this Region _rg, params Region[] rgs)
        {
            if (_rg == null )
            {
                return null;
            }
            var reT = _rg.Clone() as Region;
            foreach (var rg in rgs)
            {
                if (rg != null && rg.Area > 0)
                {
                    reT.BooleanOperation(BooleanOperationType.BoolIntersect, rg.Clone() as Region);
                }     
            }
            return reT;
        }
        /// <summary>
        /// Unites each non-null, positive-area region into rg in place. Operands are passed as
        /// clones, so the caller's regions keep their shape.
        /// </summary>
        public static void Union(this Region rg, params Region[] rgs)
        {
            foreach (var r in rgs)
            {
                if (r != null && r.Area > 0)
                {
                    rg.BooleanOperation(BooleanOperationType.BoolUnite, r.Clone() as Region);
                }
            }
        }
        /// <summary>
        /// Same in-place union for any sequence; GetUnion relies on this overload.
        /// </summary>
        public static void Union(this Region rg, IEnumerable<Region> rgs)
        {
            foreach (var r in rgs)
            {
                if (r != null && r.Area > 0)
                {
                    rg.BooleanOperation(BooleanOperationType.BoolUnite, r.Clone() as Region);
                }
            }
        }
        /// <summary>
        /// Subtracts each usable region from rg in place, using clones of the operands.
        /// </summary>
        public static void Subtract(this Region rg, params Region[] rgs)
        {
            foreach (var r in rgs)
            {
                if (r != null && r.Area > 0)
                {
                    rg.BooleanOperation(BooleanOperationType.BoolSubtract, r.Clone() as Region);
                }
            }
        }
        /// <summary>
        /// Changes rg itself, like Subtract, and returns that same instance rather than a copy.
        /// </summary>
        public static Region GetSubtract(this Region rg, params Region[] rgs)
        {
            foreach (var r in rgs)
            {
                if (r != null && r.Area > 0)
                {
                    rg.BooleanOperation(BooleanOperationType.BoolSubtract, r.Clone() as Region);
                }
            }
            return rg;
        }
        public static void Intersect(this Region rg, params Region[] rgs)
        {
            foreach (var r in rgs)
            {
                if (r != null && r.Area > 0)
                {
                    rg.BooleanOperation(BooleanOperationType.BoolIntersect, r.Clone() as Region);
                }
            }
        }
        /// <summary>
        /// Builds regions from the hatch boundaries and starts from the largest one. Every other
        /// region is tried as a union on a clone: if the united area equals the sum of both areas,
        /// the pieces do not overlap and the union is kept; otherwise the piece is taken as a hole
        /// and subtracted. Example: outer 100, inner 4 lying inside gives a union of 100, not 104,
        /// so it is subtracted and leaves 96; a separate island of 10 gives 110 and is kept.
        /// Returns null when no region is created.
        /// </summary>
        public static Region ToRegion(this Hatch hatch)
        {
            var re = new Region();
            try
            {
                var curves = Curves.GetBoundaries(hatch);
                var rgs = Region.CreateFromCurves(curves).ToList<Region>();
                re = rgs.OrderBy(x => x.Area).LastOrDefault();
                if (rgs.Count > 1)
                {
                    foreach (var reAdd in rgs.Except(re))
                    {
                        var re2 = re.Clone() as Region;
                        re2.BooleanOperation(BooleanOperationType.BoolUnite, reAdd.Clone() as Region);
                        // The tolerance 0.0001 absorbs rounding in the computed areas.
                        if (re2.Area.Eq(reAdd.Area + re.Area, 0.0001))
                        {
                            re = re2;
                        }
                        else
                        {
                            re.BooleanOperation(BooleanOperationType.BoolSubtract, reAdd);
                        }

                    }
                }
             }
            catch (Exception ex)
            {
                // On failure the message is written out and whatever region has been built so far
                // is returned.
                EDs.WriteLine("Hatch ToRegion: " + ex.Message);
            }
            return re;
        }
        /// <summary>
        /// Converts each entry to a region through the single-curve overload and unites the results
        /// into one accumulator, skipping entries that give null.
        /// </summary>
        public static Region ToRegion(this DBObjectCollection dbs_Curve)
        {           
            var rg = new Region();
            foreach(var db in dbs_Curve)
            {
                var re = (db as Curve).ToRegion();
                if (re != null)
                {
                    if (rg == null)
                    {
                        rg = re;
                    }
                    else
                    {                        
                        rg.BooleanOperation(BooleanOperationType.BoolUnite, re);                        
                    }
                }
            }                   
            return rg;
        }
        /// <summary>
        /// Closes the points into a polyline and converts it through the trybreak overload.
        /// </summary>
        public static Region ToRegion(this IEnumerable<Point3d> pts, bool trybreak)
        {
            return Curves.ToPolyline(pts, true).ToRegion(trybreak);
        }
        public static Region ToRegion(this Point3dCollection pts, bool trybreak)
        {
            return Curves.ToPolyline(pts, true).ToRegion(trybreak);
        }
        /// <summary>
        /// Explodes the curve and passes the pieces to the list conversion.
        /// </summary>
        public static Region ToRegion<T>(this T dbs_Curve, bool trybreak) where T : Curve
        {
            return dbs_Curve.Explode<T>().ToRegion(trybreak);
        }
        /// <summary>
        /// Returns null for a null list or when no curve has an area above 1E-5. For each such
        /// curve whose ends differ in XY, a line from end to start is added so CreateFromCurves
        /// gets a closed loop; e.g. an arc from (0,0) to (10,0) gains a line back to (0,0). One
        /// region is returned as is; several are united.
        /// </summary>
        public static Region ToRegion<T>(this List<T> dbs_Curve, bool trybreak) where T : Curve
        {
            if(dbs_Curve == null || dbs_Curve.Count(x=> x.Area > 1E-5 ) == 0)
            {
                return null;
            }
            try
            {
                var dbcurves = new DBObjectCollection();
                dbcurves.Add(dbs_Curve);
                foreach(var d in dbs_Curve.Where(x => x.Area > 1E-5))
                {
                    if(d.StartPoint.Dist2d(d.EndPoint) > 0)
                    {
                        dbcurves.Add(new Line(d.StartPoint,d.EndPoint));
                    }
                }
                
                // With trybreak the collection is exploded and passed through BreakInSets before
                // the regions are built.
                var rgs = Region.CreateFromCurves(trybreak? dbcurves.Explode().BreakInSets() : dbcurves).ToList<Region>();
                if (rgs.Count == 1)
                {
                    var reR = rgs.FirstOrDefault() as Region;
                    if(reR != null)
                    {
                        return reR;
                    }
                }
                return rgs.Where<Region>().GetUnion();
            }
            catch(Exception ex)
            {
                // On failure the curves' middle points are logged, and clones recolored to index 5
                // are written to the database so the input can be inspected in the drawing; null
                // is returned.
                EDs.WriteLine("ToRegion => CreateFromCurves: " + ex.Message + "\n" + 
                    string.Join(", ", dbs_Curve.Select(x=> x.MiddleCenter())));
                var clones = dbs_Curve.Clone().ToList();
                foreach (var c in clones)
                {
                    c.ColorIndex = 5;
                }    
                SS.ToDatabase(clones);
            }           
            return null;
        }
        /// <summary>
        /// Closes the points into a polyline and converts it without the trybreak option.
        /// </summary>
        public static Region ToRegion(this IEnumerable<Point3d> pts)
        {
            return Curves.ToPolyline(pts, true).ToRegion();
        }
        public static Region ToRegion(this Point3dCollection pts)
        {
            return Curves.ToPolyline(pts, true).ToRegion();
        }
        /// <summary>
        /// Sets Polyline and Polyline2d curves to Closed, which changes the caller's object. The
        /// curve is exploded, pieces no longer than 1E-8 are dropped, and the rest go through
        /// BreakInSets before CreateFromCurves. Returns null if an exception is caught.
        /// </summary>
        public static Region ToRegion(this Curve curve)
        {
            Region re = null;
            try
            {
                if (curve is Polyline poly)
                {
                    poly.Closed = true;
                }
                if (curve is Polyline2d poly2d)
                {
                    poly2d.Closed = true;
                }
                var curves = new DBObjectCollection();
                curves.Add(curve.Explode<Curve>(x => Curves.Length(x) > 1E-8 ).BreakInSets());
                var rgs = Region.CreateFromCurves(curves);             
                if (rgs.Count == 1)
                {
                    if (rgs.FirstOrDefault() is Region reR)
                    {
                        return reR;
                    }
                }
                return rgs.Where<Region>().GetUnion();
            }
            catch (Exception ex)
            {
                EDs.Princ("FromCurve: " + ex.Message);
            }
            return re;
        }
        /// <summary>
        /// Returns only the first curve produced by ToPolyline; any further loops are not returned.
        /// </summary>
        public static Curve ToPolylineSingle(this Region reg)
        {
            return reg.ToPolyline()[0] as Curve;
        }
        /// <summary>
        /// Explodes the region and sorts the pieces. Closed curves go straight to the result. Open
        /// edges are chained into polylines by matching endpoints, and non-curve pieces (nested
        /// regions) are converted recursively. Vertices are built in the region's plane and moved
        /// back to world coordinates.
        /// </summary>
        public static DBObjectCollection ToPolyline(this Region reg)
        {
            var re = new DBObjectCollection();
            var curvesCurrent = new DBObjectCollection();
            reg.Explode(curvesCurrent);
            var pln = new Plane(curvesCurrent.Cast<DBObject>().OfType<Curve>().Select(c => c.StartPoint).FirstOrDefault(), reg.Normal); // plane through the region, so the conversion back keeps its elevation
            using (pln)
            {
                bool stop = false;
                while (!stop && curvesCurrent.Count > 0)
                {
                    // kn counts non-curve entries; chaining stops once only these are left.
                    int ct = 0;
                    int kn = 0;
                    int idxStart = -1;
                    // add closed curves
                    for (int i = 0; i < curvesCurrent.Count; i++)
                    {
                        if (curvesCurrent[i] is Curve cv)
                        {
                            if (cv.Closed)
                            {
                                re.Add(cv);
                                curvesCurrent.Remove(cv);
                                i--;
                            }
                            else
                            {
                                ct++;
                                if (idxStart == -1)
                                {
                                    idxStart = i;
                                }
                            }
                        }
                        else
                        {
                            kn++;
                        }

                    }
                    if (idxStart >= 0)
                    {
                        var start = (Curve)curvesCurrent[idxStart];
                        Polyline polyTmp = new Polyline();
                        polyTmp.SetPropertiesFrom(reg);
                        // The first vertex takes the start curve's bulge as if it were walked from
                        // its start to its end.
                        polyTmp.AddVertexAt(polyTmp.NumberOfVertices,
                                start.StartPoint.Convert2d(pln),
                                BulgeFromCurve(start, false), 0, 0);
                        polyTmp.AddVertexAt(polyTmp.NumberOfVertices,
                                start.EndPoint.Convert2d(pln), 0, 0, 0);
                        curvesCurrent.Remove(start);
                        Point3d ptend = start.EndPoint;
                        start.Dispose();
                        // ct2 starts one above the count so the first pass runs. Each pass appends
                        // at most one matching edge, and the loop ends when a pass finds none.
                        int ct2 = curvesCurrent.Count + 1;
                        while (curvesCurrent.Count > kn && curvesCurrent.Count < ct2)
                        {
                            ct2 = curvesCurrent.Count;
                            foreach (var c in curvesCurrent)
                            {
                                if (c is Curve cv)
                                {
                                    if (cv.StartPoint == ptend || cv.EndPoint == ptend)
                                    {
                                        // An edge reached at its end point is walked backwards, so
                                        // its bulge is negated.
                                        var d = BulgeFromCurve(cv, cv.EndPoint == ptend);
                                        if (d != 0)
                                        {
                                            polyTmp.SetBulgeAt(polyTmp.NumberOfVertices - 1, d);
                                        }
                                        if (cv.StartPoint == ptend)
                                        {
                                            ptend = cv.EndPoint;
                                        }
                                        else
                                        {
                                            ptend = cv.StartPoint;
                                        }
                                        polyTmp.AddVertexAt(polyTmp.NumberOfVertices,
                                            ptend.Convert2d(pln), 0, 0, 0);
                                        curvesCurrent.Remove(cv);
                                        cv.Dispose();
                                        break;
                                    }
                                }
                            }
                        }
                        // The vertices were given in plane coordinates, so the polyline is moved
                        // back into the region's plane in world space.
                        polyTmp.TransformBy(Matrix3d.PlaneToWorld(pln));
                        re.Add(polyTmp);
                        if (curvesCurrent.Count == kn)
                        {
                            stop = true;
                        }
                    }
                    if (kn > 0 && curvesCurrent.Count > 0)
                    {
                        foreach (var c in curvesCurrent)
                        {
                            // Nested regions are converted by recursion and their curves added to
                            // the result.
                            if (c is Region reg_)
                            {
                                re.Add(reg_.ToPolyline());
                                curvesCurrent.Remove(reg_);
                                reg_.Dispose();
                            }
                        }
                    }
                    if (curvesCurrent.Count == 0)
                    {
                        stop = true;
                    }

                }
            }


            return re;
        }
        /// <summary>
        /// Bulge is tan(sweep/4), positive for an arc walked from its start angle to its end angle
        /// and negated for the reverse. Non-arc curves give 0, a straight segment.
        /// </summary>
        public static double BulgeFromCurve(Curve cv, bool clockwise)
        {
            var re = 0.0;
            if (cv is Arc arc)
            {
                double start;
                if (arc.StartAngle > arc.EndAngle)
                {
                    // 8·atan(1) is 2π; when the arc crosses angle zero the start is shifted down
                    // so the sweep is positive. Example: start 270°, end 90° gives start −90°,
                    // sweep 180° and bulge tan(45°) = 1.
                    start = arc.StartAngle - 8 * Math.Atan(1.0);
                }
                else
                {
                    start = arc.StartAngle;
                }
                re = Math.Tan((arc.EndAngle - start) / 4);
                if (clockwise)
                {
                    re = -re;
                }
            }
            return re;
        }

    }
}
