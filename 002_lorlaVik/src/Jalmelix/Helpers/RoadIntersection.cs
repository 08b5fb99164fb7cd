/*
 * Replaces the selected polylines with copies cut at the points where they cross each other, and
 * discards short cut-off pieces. Each original is copied by CleanPolyline and then erased. The
 * copies are intersected pairwise, and each one is split at its interior crossings. Pieces under
 * 30 units that came from a split are dropped, and everything else is added to the current space
 * in the same transaction. The copies themselves never enter the database and are disposed at the
 * end.
 */
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System;
using System.Collections.Generic;
using TraceBoundary;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
namespace Jalmelix.Helpers
{
    public static class RoadIntersection
    {
        [CommandMethod("FR", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void RunFixRoad()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            if (!Lics.CheckOnline()) { return; }
            ed.WriteMessage(Defs.T("\nChọn Polyline để Trim", "\nSelect polylines to trim"));

            var polys = PolyUnionTool.GetLWPLS(ed);
            if (polys.Count == 0) return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                List<Polyline> polyList = new List<Polyline>();
                foreach (ObjectId id in polys)
                {
                    // Originals are opened for write so they can be erased once their copy exists;
                    // the erase only takes effect if the transaction commits.
                    Polyline poly = tr.GetObject(id, OpenMode.ForWrite) as Polyline;
                    if (poly != null)
                    {
                        polyList.Add(CleanPolyline(poly));
                        poly.Erase();
                    }
                }

                List<Curve> allSplitSegments = new List<Curve>();
                // Holds the exact objects returned by GetSplitCurves, so a whole clone made after
                // GetSplitCurves throws is also treated as uncut and kept.
                HashSet<Curve> splitPieces = new HashSet<Curve>();

                foreach (var poly in polyList)
                {
                    var curvesCollection = new Point3dCollection();
                    // Each copy is tested against every other copy as it stood before any
                    // splitting, and points from all partners accumulate in one collection.
                    foreach (var other in polyList)
                    {
                        if (poly != other)
                        {
                            poly.IntersectWith(other, Intersect.OnBothOperands, curvesCollection, IntPtr.Zero, IntPtr.Zero);
                        }
                    }

                    var intPoints = new Point3dCollection();
                    // Crossings within 0.05 of either end are ignored, so a polyline that only
                    // touches another at its end is not cut there. The rest are sorted by
                    // parameter along the polyline, which lets the check below drop
                    // near-duplicates by comparing only with the last kept point; for example, two
                    // partners crossing at the same spot give one cut.
                    foreach (Point3d pt in curvesCollection
                        .Cast<Point3d>()
                        .Where(p => p.DistanceTo(poly.StartPoint) > 0.05 && p.DistanceTo(poly.EndPoint) > 0.05)
                        .OrderBy(p => poly.GetParameterAtPoint(poly.GetClosestPointTo(p, false))).ToList())
                    {
                        if (intPoints.Count == 0 || pt.DistanceTo(intPoints[intPoints.Count - 1]) > 0.05)
                            intPoints.Add(pt);
                    }

                    if (intPoints.Count > 0)
                    {
                        try
                        {
                            var parts = poly.GetSplitCurves(intPoints);
                            foreach (var p in parts) { allSplitSegments.Add((Curve)p); splitPieces.Add((Curve)p); }
                        }
                        catch { allSplitSegments.Add((Curve)poly.Clone()); }
                    }
                    else allSplitSegments.Add((Curve)poly.Clone());
                }

                // --- DỌN DẸP TRIỆT ĐỂ: LỌC ĐỘ DÀI VÀ ĐIỂM GIỮA ---
                List<Entity> finalEntities = new List<Entity>();
                int deletedCount = 0;

                foreach (var seg in allSplitSegments)
                {
                    // Length is the distance along the curve up to its end parameter. For a
                    // 100-unit polyline cut at distances 20 and 70, the pieces measure 20, 50 and
                    // 30, and only the 20 piece is dropped, since 30 is not below the limit.
                    double len = seg.GetDistanceAtParameter(seg.EndParam);

                    // Only a piece cut off at a crossing counts; a polyline that crosses nothing
                    // is kept whole.
                    bool isSplitPiece = splitPieces.Contains(seg);

                    // Too short (< 30m) and cut off at a crossing.
                    if (len < 30.0 && isSplitPiece)
                    {
                        // Dropped pieces never enter the database, so they are disposed here and
                        // counted for the final message.
                        seg.Dispose(); // Xóa ra khỏi bộ nhớ
                        deletedCount++;
                    }
                    else
                    {
                        finalEntities.Add((Entity)seg);
                    }
                }

                foreach (var ent in finalEntities)
                {
                    space.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                }

                // The cleaned copies were never appended, so they are disposed rather than erased;
                // the split pieces and clones are separate objects.
                foreach (var p in polyList) p.Dispose();

                tr.Commit();
                ed.WriteMessage(Defs.T($"\nTriệt để: Đã băm nhỏ và dọn sạch {deletedCount} đoạn thừa.", $"\nDone: {deletedCount} extra segment(s) removed."));
            }
        }

        /// <summary>
        /// Builds a new polyline outside the database from the source. It skips any vertex within
        /// 0.001 of the last kept one, so the bulge and widths kept for a run of duplicates are
        /// those of its first vertex. It also copies closure, layer, color and linetype so the
        /// output looks like the input.
        /// </summary>
        private static Polyline CleanPolyline(Polyline source)
        {
            Polyline dest = new Polyline();
            dest.SetDatabaseDefaults();
            dest.Normal = source.Normal;
            dest.Elevation = source.Elevation;
            for (int i = 0; i < source.NumberOfVertices; i++)
            {
                Point2d pt = source.GetPoint2dAt(i);
                if (dest.NumberOfVertices > 0 && pt.GetDistanceTo(dest.GetPoint2dAt(dest.NumberOfVertices - 1)) < 0.001) continue;
                dest.AddVertexAt(dest.NumberOfVertices, pt, source.GetBulgeAt(i), source.GetStartWidthAt(i), source.GetEndWidthAt(i));
            }
            dest.Closed = source.Closed;
            dest.Layer = source.Layer;
            dest.Color = source.Color;
            dest.Linetype = source.Linetype;
            dest.LinetypeScale = source.LinetypeScale;
            return dest;
        }
    }
}
