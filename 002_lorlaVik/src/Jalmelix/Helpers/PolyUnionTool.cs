/*
 * Implements a GV command that merges overlapping polylines into combined outlines. The command
 * collects polylines through GetLWPLS and reads each LWPOLYLINE's bounding box in a read
 * transaction. It then groups them with a breadth-first search, in which boxes that touch or
 * overlap, directly or through a chain of others, share one cluster. Each cluster is handled in
 * its own write transaction by UnionAndJoinGroupByNTS. That method samples the polylines into
 * NetTopologySuite polygons, unions them, and writes each resulting ring back as a new closed
 * polyline through JoinToSinglePolyline before erasing the originals. UnionAndJoinGroup follows
 * the same open, append and erase pattern with ZwCAD regions and boolean unions instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.ObjectExtents;
using NetTopologySuite.Geometries;
using TraceBoundary;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace Jalmelix.Helpers
{
    /// <summary>
    /// Holds the command and its helpers as static members; no state survives between runs, since
    /// every run builds its lists afresh.
    /// </summary>
    public static class PolyUnionTool
    {
        /// <summary>
        /// Registered as the GV command; UsePickSet lets objects picked before the command is
        /// started feed the selection prompt in GetLWPLS.
        /// </summary>
        [CommandMethod("GV", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void RunGomVung()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The check runs before any prompt, so a false result ends the command without asking
            // for a selection.
            if (!Lics.CheckOnline()) { return; }

            ed.WriteMessage(Defs.T("\nChọn Polyline cần Gộp vùng: ",
                                                  "\nSelect polylines to union: "));

            List<ObjectId> ids = ed.GetLWPLS();
            // An empty list covers both a cancelled prompt and a selection with nothing usable,
            // because GetLWPLS returns an empty list in each case.
            if (ids.Count == 0) return;

            // Timing starts after the selection, so the reported times cover grouping and union
            // work only, not the user's picking.
            Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

            // Bắt đầu khóa Document để tối ưu tốc độ xử lý hàng loạt 
            using (doc.LockDocument())
            {
                // --- BƯỚC 1: LỌC VÀ NHÓM CÁC POLYLINE CHỒNG CHÉO ---
                // Cluster = Nhóm các đa giác dính nhau
                List<PolylineInfo> infos = new List<PolylineInfo>();
                // Read-only pass: extents and layers are captured as plain values here, so the
                // grouping step needs no open objects.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord currentSpace = (BlockTableRecord)
                        tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);

                    foreach (ObjectId id in ids)
                    {
                        // Only LWPOLYLINE ids go on; any other class among the returned ids is
                        // dropped here without a message.
                        if (id.ObjectClass.DxfName == "LWPOLYLINE")
                        {
                            Polyline pl = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                            if (pl != null)
                            {
                                infos.Add(new PolylineInfo
                                {
                                    Id = id,
                                    Extents = pl.GeometricExtents,
                                    Layer = pl.Layer
                                });
                            }
                        }
                    }
                    tr.Commit();
                }

                // A polyline whose box meets no other box still forms a cluster of one.
                List<List<ObjectId>> clusters = GroupOverlappingPolys(infos);
                ed.WriteMessage(Defs.T($"\nTìm thấy {clusters.Count} cụm. Đang xử lý...",
                                               $"\nFound {clusters.Count} cluster(s). Processing..."));

                // --- BƯỚC 2: XỬ LÝ GỘP TỪng CỤM ---
                int currentCount = 0; string progressMessage = "";
                foreach (List<ObjectId> cluster in clusters)
                {
                    // Each cluster runs in its own transaction, so a cluster that fails and is
                    // skipped leaves the committed results of earlier clusters in place.
                    UnionAndJoinGroupByNTS(db, cluster, "MIVELIA.GV.Combined");

                    currentCount++;                        
                    // The message starts with a carriage return instead of a newline, so each
                    // update is meant to overwrite the previous progress line; elapsed time is
                    // shown in seconds to one decimal.
                    progressMessage = Defs.T($"\rTiến độ: {currentCount}/{clusters.Count} | {stopwatch.Elapsed.TotalSeconds:F1}s",
                              $"\rProgress: {currentCount}/{clusters.Count} | {stopwatch.Elapsed.TotalSeconds:F1}s"); 
                    ed.WriteMessage(progressMessage);
                }
            }

            stopwatch.Stop();

            // The final time is given in minutes to two decimals; for example, 90 seconds prints
            // as 1.50.
            ed.WriteMessage(Defs.T($"\n==> XONG! Đã Join thành Polyline. Thời gian: {stopwatch.Elapsed.TotalMinutes:F2} phút.", 
                                    $"\n==> Done! Joined into polylines in {stopwatch.Elapsed.TotalMinutes:F2} min."));
        }

        // =========================================================================
        // HÀM MỞ RỘNG: CHỌN CÁC POLYLINE
        // =========================================================================
        public static List<ObjectId> GetLWPLS(this Editor ed)
        {
            // Xây dựng bộ lọc chỉ chọn các loại POLYLINE
            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "*POLYLINE") };

            // The wildcard start name *POLYLINE matches both LWPOLYLINE and the older POLYLINE
            // entity type, so both kinds pass the filter.
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult selOut = ed.GetSelection(new PromptSelectionOptions(), filter);

            // A cancelled or empty prompt gives back an empty list rather than null, so callers
            // only test Count.
            if (selOut.Status != PromptStatus.OK) { return new List<ObjectId>(); }

            // ************** tách các Polyline 3D (POLYLINE) ra để chuyển sang 2D
            ObjectId[] allIds = selOut.Value.GetObjectIds();
            // ids_LWP holds the POLYLINE-class ids, which go to Poly3DConverter.Cv3dto2d; the
            // LWPOLYLINE ids stay behind in allIds.
            List<ObjectId> ids_LWP = allIds.Where(x => x.ObjectClass.DxfName == "POLYLINE").ToList();
            // After this step allIds holds only the remaining ids; the Union in the next statement
            // also drops any duplicate ids between the two lists.
            allIds = allIds.Except(ids_LWP).ToArray(); // cong phan remove ra khoi  
                                                       // them vao list cac Polyline da convert tu 3D sang 2D
            List<ObjectId> ids = Poly3DConverter.Cv3dto2d(ids_LWP).Union(allIds.Except(ids_LWP)).ToList();

            // The message is written only when nothing at all remains after conversion.
            if (ids.Count == 0) { ed.WriteMessage(Defs.T("\nKhông có Polyline nào để Gom.", "\nNo polylines to union.")); return new List<ObjectId>(); }

            return ids;
        }

        /// <summary>
        /// Region-based union of one group: CreateFromCurves builds regions from the polylines, the
        /// first region absorbs every other by BoolUnite, and exploding the merged region yields
        /// the pieces that are appended to the current space before the originals are erased. Any
        /// exception is swallowed and the transaction still commits.
        /// </summary>
        private static void UnionAndJoinGroup(Database db, List<ObjectId> ids, string layer)
        {
            // Thay đổi đối tượng DB (OpenMode.ForWrite) phải nằm trong Transaction
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord currentSpace = (BlockTableRecord)
                    tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                DBObjectCollection polyGroup = new DBObjectCollection();
                foreach (ObjectId id in ids)
                {
                    // Opened for write up front because the originals are erased at the end of
                    // this same transaction.
                    Polyline pl = tr.GetObject(id, OpenMode.ForWrite) as Polyline;
                    if (pl != null)
                    {
                        polyGroup.Add(pl);
                    }
                }

                if (polyGroup.Count > 0)
                {
                    try
                    {
                        using (DBObjectCollection combinedRegions = Region.CreateFromCurves(polyGroup))
                        {
                            if (combinedRegions.Count > 0)
                            {
                                // Every other region is folded into this first one in turn;
                                // BoolUnite leaves the merged result in baseRegion.
                                Region baseRegion = (Region)combinedRegions[0];

                                if (combinedRegions.Count > 1)
                                {
                                    // With 1001 regions, the meter is set up for (1001 - 1) / 100
                                    // = 10, Step(10) is called at i = 100, 200 and so on up to
                                    // 1000, and a log line is written at i = 500 and 1000.
                                    var pm = new lhProgressMeter(Defs.T("Gộp vùng Polyline...", "Union polylines..."), (combinedRegions.Count - 1) / 100, true);

                                    for (int i = 1; i < combinedRegions.Count; i++)
                                    {
                                        if (i % 100 == 0) pm.Step(10);
                                        if (i % 500 == 0) lorlaVik.AutoCad.EDs.WriteLine("Solved total: " + i.ToString() + "/" + combinedRegions.Count.ToString(), "");
                                        baseRegion.BooleanOperation(BooleanOperationType.BoolUnite, (Region)combinedRegions[i]);
                                    }
                                    System.Threading.Thread.Sleep(10);
                                    pm.Stop();
                                }

                                // ==========================================
                                // Chuyển tọa độ 3D trở lại các đoạn 2D rời rạc
                                DBObjectCollection explodedSegments = new DBObjectCollection();
                                // Explode writes the region's pieces into explodedSegments as new
                                // objects outside the database, which is why JoinToSinglePolyline
                                // appends them.
                                baseRegion.Explode(explodedSegments);

                                JoinToSinglePolyline(currentSpace, tr, explodedSegments, layer);

                                // Xóa nhóm gốc
                                foreach (var obj in polyGroup) { ((Polyline)obj).Erase(); }
                            }
                        }
                    }
                    catch
                    {
                        // Bỏ qua nếu nhóm Polyline lỗi hình vòng cung phức tạp, giữ nguyên trạng thái bị chia nhỏ
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Unions one cluster with NetTopologySuite: each polyline is sampled into a polygon, the
        /// set is merged by a unary union, and every ring of the result becomes a new closed
        /// polyline with straight segments, after which the originals are erased. Everything after
        /// the polylines are opened sits in a try whose catch swallows any exception, and the
        /// transaction commits either way.
        /// </summary>
        private static void UnionAndJoinGroupByNTS(Database db, List<ObjectId> ids, string layer)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord currentSpace = (BlockTableRecord)
                    tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                DBObjectCollection polyGroup = new DBObjectCollection();
                foreach (ObjectId id in ids)
                {
                    // Opened for write because the originals are erased later in this transaction.
                    Polyline pl = tr.GetObject(id, OpenMode.ForWrite) as Polyline;
                    if (pl != null)
                    {
                        polyGroup.Add(pl);
                    }
                }

                if (polyGroup.Count > 0)
                {
                    try
                    {
                        // --- BẮT ĐẦU TÍCH HỢP NETTOPOLOGYSUITE ---
                        List<Polygon> polygons = new List<Polygon>();
                        foreach (var obj in polyGroup)
                        {
                            if (obj is Polyline pl)
                            {
                                // Only X and Y are copied, so elevation is dropped and the union
                                // works in the plane.
                                List<NetTopologySuite.Geometries.Coordinate> coords = new List<NetTopologySuite.Geometries.Coordinate>();
                                // Arc segments are followed in ten equal steps.
                                foreach (Point3d pt in pl.DividePts(-1, 10))
                                {
                                    coords.Add(new NetTopologySuite.Geometries.Coordinate(pt.X, pt.Y));
                                }
                                // Đóng vòng nếu Polyline chưa đóng (NTS yêu cầu vòng khép kín)
                                if (!coords[0].Equals2D(coords[coords.Count - 1]))
                                {
                                    // Equals2D compares X and Y exactly, so a last point that
                                    // differs from the first by any amount gets the first point
                                    // appended as the closing repeat.
                                    coords.Add(coords[0]);
                                }

                                // A ring needs at least four coordinates, including the closing
                                // repeat. A polyline of fewer than three vertices and no arc
                                // throws here, and the whole cluster is skipped by the catch.
                                NetTopologySuite.Geometries.Polygon poly = new NetTopologySuite.Geometries.Polygon(new NetTopologySuite.Geometries.LinearRing(coords.ToArray()));
                                
                                polygons.Add(poly);
                            }
                        }

                        // The union runs only for two or more polygons; a single polygon takes the
                        // branch below.
                        if (polygons.Count > 1)
                        {
                            // Thực hiện hợp nhất bằng NetTopologySuite (Tự động xử lý cực kỳ phức tạp)
                            NetTopologySuite.Geometries.GeometryFactory gf = new NetTopologySuite.Geometries.GeometryFactory();
                            NetTopologySuite.Geometries.MultiPolygon mp = gf.CreateMultiPolygon(polygons.ToArray());


                            // Union() with no argument merges all member polygons with one
                            // another. For example, two squares sharing half their area become one
                            // polygon, while two disjoint squares whose boxes merely met stay as
                            // two polygons.
                            NetTopologySuite.Geometries.Geometry unioned = mp.Union();

                            DBObjectCollection resultSegments = new DBObjectCollection();

                            NetTopologySuite.Geometries.MultiPolygon mp0 = unioned.ToMultiPolygon();
                            if (mp0 != null)   
                            {
                                foreach (NetTopologySuite.Geometries.Polygon poly in mp0.ToPolygons())
                                {
                                    // 1. Tách Outer Ring (Viền ngoài)
                                    NetTopologySuite.Geometries.Coordinate[] coords = poly.ExteriorRing.Coordinates;
                                    // Ring coordinates go in as vertices in order, with bulge 0
                                    // and zero widths, so every segment is straight and sampled
                                    // arcs remain as chords.
                                    Polyline plOuter = new Polyline();
                                    for (int i = 0; i < coords.Length; i++)
                                    {
                                        plOuter.AddVertexAt(i, new Point2d(coords[i].X, coords[i].Y), 0, 0, 0);
                                    }
                                    plOuter.Closed = true;
                                    resultSegments.Add(plOuter);

                                    // 2. Tách Inner Rings (Lỗ thủng)
                                    for (int j = 0; j < poly.NumInteriorRings; j++)
                                    {
                                        // Each hole becomes its own closed polyline, not linked to
                                        // the outer one, so an outline and its holes are separate
                                        // entities in the drawing.
                                        coords = poly.GetInteriorRingN(j).Coordinates;
                                        Polyline plInner = new Polyline();
                                        for (int k = 0; k < coords.Length; k++)
                                        {
                                            plInner.AddVertexAt(k, new Point2d(coords[k].X, coords[k].Y), 0, 0, 0);
                                        }
                                        plInner.Closed = true;
                                        resultSegments.Add(plInner);
                                    }
                                }
                            }

                            // Đưa kết quả gộp vào bản vẽ
                            JoinToSinglePolyline(currentSpace, tr, resultSegments, layer);

                            // Xóa các Polyline cũ đã bị gộp
                            foreach (object obj in polyGroup)
                            {
                                ((Polyline)obj).Erase();
                            }
                        }
                        else if (polygons.Count == 1)
                        {
                            // Cụm chỉ có 1 Polyline
                            JoinToSinglePolyline(currentSpace, tr, polyGroup, layer);
                        }
                    }
                    catch
                    {
                        // Bỏ qua nếu nhóm Polyline lỗi hình vòng cung phức tạp, giữ nguyên trạng thái bị chia nhỏ
                    }
                }
                // This line is also reached after a swallowed exception, so the commit keeps
                // whatever the try block had finished before it failed.
                tr.Commit();
            }
        }

        /// <summary>
        /// Thêm danh sách các Entity rời rạc vào bản vẽ
        /// </summary>
        private static void JoinToSinglePolyline(BlockTableRecord btr, Transaction tr, DBObjectCollection segments, string layer)
        {
            // An empty collection returns with nothing appended.
            if (segments.Count == 0) return;

            // Each entity is expected to be new: AppendEntity adds it to btr, and
            // AddNewlyCreatedDBObject hands it to the transaction, so a commit keeps it and an
            // abort discards it.
            foreach (Entity ent in segments)
            {
                btr.AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
            }
        }

        /// <summary>
        /// Thuật toán duyệt đồ thị (BFS) nhóm các đa giác dính nhau
        /// </summary>
        private static List<List<ObjectId>> GroupOverlappingPolys(List<PolylineInfo> polys)
        {
            // Breadth-first flood over bounding-box overlap: each polyline not yet visited seeds a
            // queue, and every polyline whose box meets a dequeued box joins the same cluster. For
            // example, if boxes A and B overlap and B and C overlap but A and C do not, all three
            // end up in one cluster.
            var groupedClusters = new List<List<ObjectId>>();

            var visited = new HashSet<ObjectId>();
            foreach (var poly in polys)
            {
                if (visited.Contains(poly.Id)) continue;

                var currentCluster = new List<ObjectId>();
                var queue = new Queue<PolylineInfo>();

                queue.Enqueue(poly);
                // Ids are marked visited when they are enqueued, not when they are dequeued, so no
                // polyline enters a queue twice or lands in two clusters.
                visited.Add(poly.Id);

                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    currentCluster.Add(current.Id);

                    // Each dequeued item scans the whole input list, so grouping time grows with
                    // the square of the polyline count.
                    var neighbors = polys.Where(n => !visited.Contains(n.Id) && IsIntersect(n.Extents, current.Extents)).ToList();

                    foreach (var neighbor in neighbors)
                    {
                        visited.Add(neighbor.Id);
                        queue.Enqueue(neighbor);
                    }
                }

                groupedClusters.Add(currentCluster);
            }

            return groupedClusters;
        }

        /// <summary>
        /// Kiểm tra hộp giới hạn (Extents) cực nhanh thay vì check đa giác phức tạp
        /// </summary>
        private static bool IsIntersect(Extents3d e1, Extents3d e2)
        {
            // Closed-interval test on X and Y only: Z is ignored, and boxes that merely share an
            // edge count as intersecting. For example, X ranges 0 to 10 and 10 to 20 give 0 <= 20
            // and 10 >= 10, so the result is true when the Y ranges also meet.
            return (e1.MinPoint.X <= e2.MaxPoint.X &&
                    e1.MaxPoint.X >= e2.MinPoint.X &&
                    e1.MinPoint.Y <= e2.MaxPoint.Y &&
                    e1.MaxPoint.Y >= e2.MinPoint.Y);
        }

        /// <summary>
        /// Snapshot of one polyline taken in the read pass; its Id and Extents drive
        /// GroupOverlappingPolys.
        /// </summary>
        private class PolylineInfo
        {
            public ObjectId Id;
            public Extents3d Extents;
            public string Layer { get; internal set; }
        }
    }
}
