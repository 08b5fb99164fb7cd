/*
 * Turns trace regions into CAD entities. Append writes the given curves, then optional hatches and
 * area labels, into the current space inside one transaction and returns the ids it keeps. Label
 * placement samples the region's outer loop and holes, flattened to point lists, to find the
 * interior point farthest from every wall. That distance also sizes the text when no fixed height
 * is set. FromResult and FromFace adapt the two trace sources to the TraceRegion model that Append
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MIVELIA.TraceBoundary;
using MIVELIA.TraceBoundary.Acad;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace TraceBoundary
{
    /// <summary>Writes trace results as real CAD objects: boundary polylines, hatch, area text.</summary>
    public static class TraceOutput
    {
        /// <summary>Append the result to the current space. Returns the new object ids.</summary>
        public static List<ObjectId> Append(Database db, IEnumerable<Entity> curves,
                                            IEnumerable<TraceRegion> regions, TbTraceOptions opt)
        {
            // Defaults are applied before the entity is appended, and the transaction is told
            // about the new object so it owns it until commit. The id goes into the caller's list
            // so later steps and the return value see it.
            ObjectId Add(Database d, Transaction t, Entity e, BlockTableRecord space, List<ObjectId> list)
            {
                e.SetDatabaseDefaults(d);
                ObjectId id = space.AppendEntity(e);
                t.AddNewlyCreatedDBObject(e, true);
                list.Add(id);
                return id;
            }

            List<ObjectId> ids = new List<ObjectId>();
            // Materialised once because the regions are walked twice, for hatches and for labels;
            // a null sequence simply produces no hatches or labels.
            List<TraceRegion> items = regions != null ? regions.ToList() : new List<TraceRegion>();
            // Objects written to the CAD database here must not re-enter TracerCache.
            using (TracerCache.Suppress())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Curves, hatches and labels all land in the same space record, which is opened
                // once for write.
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                foreach (Entity c in curves)
                {
                    Add(db, tr, c, space, ids);
                }

                if (opt.OutHatch)
                {
                    foreach (TraceRegion r in items)
                    {
                        // Remembers the list length so a hatch that fails after being appended can
                        // be found, erased and dropped from the returned ids.
                        int before = ids.Count;
                        try
                        {
                            Hatch h = new Hatch();
                            // The hatch is appended before its pattern and loops are set, so a
                            // failure in the loop or evaluation calls leaves an entity that the
                            // catch block must erase.
                            Add(db, tr, h, space, ids);
                            h.SetHatchPattern(HatchPatternType.PreDefined, opt.HatchPattern);
                            h.Associative = false;
                            // The outer loop is flagged Outermost and each hole is a plain
                            // polyline loop, so the holes are left unfilled.
                            AppendLoop(h, HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, r.Outer);
                            foreach (Loop hole in r.Holes)
                            {
                                AppendLoop(h, HatchLoopTypes.Polyline, hole);
                            }
                            h.EvaluateHatch(true);
                        }
                        catch (ZwSoft.ZwCAD.Runtime.Exception)
                        {
                            // degenerate region — skip it, keep the other regions
                            if (ids.Count > before)
                            {
                                tr.GetObject(ids[before], OpenMode.ForWrite).Erase();
                                ids.RemoveAt(before);
                            }
                        }
                    }
                }

                if (opt.OutLabel)
                {
                    foreach (TraceRegion r in items)
                    {
                        // With no fixed height, a region where no interior point was found gets
                        // clear = 0. AutoHeight then returns 0 and the label is skipped below.
                        Vec2 p = LabelPoint(r, out double clear);
                        double h = opt.LabelHeight > 0 ? opt.LabelHeight : AutoHeight(r, clear);
                        if (h <= 0)
                        {
                            continue;
                        }
                        // Net area formatted in the current culture with LabelDecimals places; for
                        // example 1234.5 with 2 decimals becomes "1,234.50" under an English
                        // culture.
                        DBText t = new DBText
                        {
                            TextString = r.NetArea.ToString("N" + opt.LabelDecimals, CultureInfo.CurrentCulture),
                            Height = h
                        };
                        // The text is added to the database before its alignment is set, because
                        // AdjustAlignment is given the database to recompute the text position.
                        Add(db, tr, t, space, ids);
                        t.HorizontalMode = TextHorizontalMode.TextCenter;
                        t.VerticalMode = TextVerticalMode.TextVerticalMid;
                        t.AlignmentPoint = new Point3d(p.X, p.Y, 0);
                        t.AdjustAlignment(db);
                    }
                }

                // The commit is reached only after every curve, hatch and label has been added; an
                // exception other than the caught hatch failures leaves the transaction
                // uncommitted.
                tr.Commit();
            }
            return ids;
        }

        private static void AppendLoop(Hatch h, HatchLoopTypes type, Loop l)
        {
            Point2dCollection verts = new Point2dCollection();
            DoubleCollection bulges = new DoubleCollection();
            // Copies each vertex with the bulge of the edge that leaves it.
            for (int i = 0; i < l.Points.Count; i++)
            {
                verts.Add(new Point2d(l.Points[i].X, l.Points[i].Y));
                bulges.Add(l.Bulges[i]);
            }
            // Repeats the first vertex with a zero bulge, so the last real bulge still describes
            // the closing edge back to the start.
            verts.Add(new Point2d(l.Points[0].X, l.Points[0].Y));   // HATCH loops are explicitly closed
            bulges.Add(0.0);
            h.AppendLoop(type, verts, bulges);
        }

        // ------------------------------------------------------------ label placement

        private static double AutoHeight(TraceRegion r, double clear)
        {
            Box b = r.Outer.Bounds;
            // Half the clearance keeps the text inside the walls, and a twelfth of the shorter
            // bbox side limits it in large open regions. For example, clear 6 in a 120 × 48 box
            // gives min(3, 4) = 3.
            double h = Math.Min(clear * 0.5, Math.Min(b.Width, b.Height) / 12.0);
            return h > 0 ? h : 0;
        }

        /// <summary>Interior point inside <paramref name="r"/> that maximises the distance to the boundary, so
        /// the text centered there never crosses or touches a wall. <paramref name="clear"/> receives that
        /// distance (0 when no interior point was found).</summary>
        public static Vec2 LabelPoint(TraceRegion r, out double clear)
        {
            List<Vec2> outer = Poly(r.Outer);
            List<List<Vec2>> holes = r.Holes.Select(Poly).ToList();

            // Returns -1 for points outside the outer loop or inside any hole; otherwise it
            // returns the distance to the nearest edge of either, so larger is better.
            double Score(Vec2 w)
            {
                if (!PlanarGraph.Contains(outer, w))
                {
                    return -1;
                }
                foreach (List<Vec2> h in holes)
                {
                    if (PlanarGraph.Contains(h, w))
                    {
                        return -1;
                    }
                }
                double d = EdgeDist(outer, w);
                foreach (List<Vec2> h in holes)
                {
                    d = Math.Min(d, EdgeDist(h, w));
                }
                return d;
            }

            // 1) pole of inaccessibility by grid refinement over the bbox
            Box b = r.Outer.Bounds;
            Vec2 best = b.Center;
            double bestScore = Score(best);
            double cx = b.Center.X, cy = b.Center.Y;
            double hx = b.Width, hy = b.Height;
            // A 13 × 13 grid covers the current window. Each level recentres on the best point and
            // quarters the window. For a 120-wide box the steps are 10, then 2.5 (span 30), then
            // 0.625 (span 7.5).
            const int N = 12;
            for (int level = 0; level < 3; level++)
            {
                for (int i = 0; i <= N; i++)
                {
                    for (int j = 0; j <= N; j++)
                    {
                        Vec2 cand = new Vec2(cx - hx / 2 + hx * i / N, cy - hy / 2 + hy * j / N);
                        double s = Score(cand);
                        if (s > bestScore)
                        {
                            bestScore = s;
                            best = cand;
                        }
                    }
                }
                cx = best.X;
                cy = best.Y;
                hx /= 4.0;
                hy /= 4.0;
                if (bestScore < 0)
                {
                    break;      // center not even inside (very thin region) — scanline below
                }
            }

            // 2) fallback: scanline midpoints, widest gap
            if (bestScore < 0)
            {
                // Rows sit at k/42 of the box height, so they never lie exactly on the bbox edges.
                const int rows = 41;
                for (int k = 1; k <= rows; k++)
                {
                    double y = b.MinY + b.Height * k / (rows + 1);
                    List<double> x = Crossings(outer, y);
                    foreach (List<Vec2> h in holes)
                    {
                        x.AddRange(Crossings(h, y));
                    }
                    // Sorted crossings pair up into gaps. Gaps that lie outside the region or
                    // inside holes score -1 and are never chosen.
                    x.Sort();
                    for (int i = 0; i + 1 < x.Count; i++)
                    {
                        Vec2 cand = new Vec2(0.5 * (x[i] + x[i + 1]), y);
                        double s = Score(cand);
                        if (s > bestScore)
                        {
                            bestScore = s;
                            best = cand;
                        }
                    }
                }
            }

            // Stays 0 when neither pass found an interior point; best is then the bbox centre.
            clear = Math.Max(bestScore, 0);
            return best;
        }

        private static List<double> Crossings(List<Vec2> poly, double y)
        {
            List<double> xs = new List<double>();
            int n = poly.Count, j = n - 1;
            for (int i = 0; i < n; i++)
            {
                Vec2 a = poly[j], c = poly[i];
                // The half-open test counts a vertex lying exactly on the scanline once, and skips
                // horizontal edges, which would otherwise divide by zero.
                if ((a.Y > y) != (c.Y > y))
                {
                    xs.Add(a.X + (y - a.Y) * (c.X - a.X) / (c.Y - a.Y));
                }
                j = i;
            }
            return xs;
        }

        private static List<Vec2> Poly(Loop l)
        {
            List<Vec2> pts = new List<Vec2>();
            int n = l.Points.Count;
            for (int i = 0; i < n; i++)
            {
                Seg s = new Seg(l.Points[i], l.Points[(i + 1) % n], l.Bulges[i], -1);
                pts.Add(s.A);
                if (s.IsArc)
                {
                    // Arcs are split roughly every π/18 of sweep, with at least 2 pieces; a
                    // quarter turn (π/2) gives 9 steps, adding 8 points after the start point.
                    int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(s.Sweep) / (Math.PI / 18)));
                    for (int k = 1; k < steps; k++)
                    {
                        pts.Add(s.PointAt((double)k / steps));
                    }
                }
            }
            return pts;
        }

        private static double EdgeDist(List<Vec2> poly, Vec2 p)
        {
            double d = double.MaxValue;
            int n = poly.Count, j = n - 1;
            for (int i = 0; i < n; i++)
            {
                // Each polygon edge, including the closing edge from the last point back to the
                // first, is treated as a straight segment with zero bulge.
                d = Math.Min(d, new Seg(poly[j], poly[i], 0, -1).DistanceTo(p, out _));
                j = i;
            }
            return d;
        }

        /// <summary>Adapt a trace result to the shared writer model.</summary>
        public static TraceRegion FromResult(TraceResult r)
        {
            return new TraceRegion { Outer = r.Outer, Holes = r.Islands.ToList() };
        }

        /// <summary>Adapt a planar face to the shared writer model; its holes become islands only when
        /// the caller wants them.</summary>
        public static TraceRegion FromFace(Loop f, bool islands)
        {
            return new TraceRegion
            {
                Outer = f,
                Holes = islands && f.Holes != null ? f.Holes.ToList() : new List<Loop>()
            };
        }

        /// <summary>Closed LWPOLYLINEs (bulges preserved as real arcs).</summary>
        public static List<Entity> Polylines(IEnumerable<Loop> loops)
        {
            return loops.Select(l => (Entity)BoundaryTracer.ToPolyline(l)).ToList();
        }
    }
}
