using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System;
using System.Collections.Generic;
using TraceBoundary;
using lorlaVik.AutoCad;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
namespace Jalmelix.Helpers
{
    /// <summary>
    /// Derives road centrelines from road-edge outlines made of two sides joined by two end caps.
    /// Each cap is seven consecutive segments of equal length, give or take 10 mm.
    /// </summary>
    public static class RoadCenterlineHelper
    {
        [CommandMethod("CTL")]
        public static void TimDuongCommand()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // When the licence check fails, the command ends without any prompt.
            if (!Lics.CheckOnline()) { return; }

            ed.WriteMessage(Defs.T("\nChọn Polyline lề đường khép kín: ", "\nSelect closed road-edge polylines: "));
            var PLIds = PolyUnionTool.GetLWPLS(ed);
            if (PLIds.Count != 0)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (var pLId in PLIds)
                    {
                        Polyline sourcePoly = tr.GetObject(pLId, OpenMode.ForRead) as Polyline;
                        // Entries that are not closed polylines are skipped, and the rest of the
                        // selection is still processed.
                        if (sourcePoly == null || !sourcePoly.Closed) { continue; }

                        // Thực hiện dọn dẹp và tính toán tim đường
                        Polyline centerLine = CreateFinalCenterline(sourcePoly);

                        // Vẽ kết quả ra không gian màn hình
                        if (centerLine != null)
                        {
                            BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            // Mặc định tim đường sẽ có màu đỏ (ColorIndex 1) để dễ phân biệt
                            centerLine.ColorIndex = 1;
                            space.AppendEntity(centerLine);
                            tr.AddNewlyCreatedDBObject(centerLine, true);
                            ed.WriteMessage(Defs.T("\nĐã tạo tim đường thành công từ lề đã dọn dẹp.", "\nRoad centerline created from the cleaned edges."));
                        }
                        else
                        {
                            ed.WriteMessage(Defs.T("\nLỗi: Cấu trúc lề không đủ điều kiện (cần 2 nút bịt 7 đoạn).", "\nError: invalid edge structure (2 closed ends of 7 segments required)."));
                        }
                    }
                    tr.Commit();
                }
            }
        }

        [CommandMethod("CTL2")]
        public static void TimDuongCommand_2Pline()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            if (!Lics.CheckOnline()) { return; }

            ed.WriteMessage(Defs.T("\nChọn từng cặp Polyline lề đường không khép kín: ", "\nSelect pairs of open road-edge polylines: "));
            var PLIds = PolyUnionTool.GetLWPLS(ed);
            // Exactly two polylines are needed: one edge on each side of the road.
            if (PLIds.Count != 2) { return; }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                // Clones are joined so that the selected edges in the drawing are never modified.
                Polyline sourcePoly = tr.GetObject(PLIds[0], OpenMode.ForRead).Clone() as Polyline;
                if (sourcePoly == null) { return; }
                Polyline sourcePoly1 = tr.GetObject(PLIds[1], OpenMode.ForRead).Clone() as Polyline;
                if (sourcePoly1 == null) { return; }
                // Joins the end of the first edge to whichever end of the second edge Near picks.
                Line line = new Line(sourcePoly.EndPoint, sourcePoly.EndPoint.Near(new Point3d[] { sourcePoly1.StartPoint, sourcePoly1.EndPoint }));
                Line line1 = new Line(sourcePoly.StartPoint, sourcePoly.StartPoint.Near(new Point3d[] { sourcePoly1.StartPoint, sourcePoly1.EndPoint }));
                // Join order is first edge, connector, second edge, connector. Together they form
                // one outline for the cap search.
                sourcePoly.JoinEntities(new Entity[] { line, sourcePoly1, line1 });
                // Thực hiện dọn dẹp và tính toán tim đường
                Polyline centerLine = CreateFinalCenterline(sourcePoly);

                // Vẽ kết quả ra không gian màn hình
                if (centerLine != null)
                {

                    // Mặc định tim đường sẽ có màu đỏ (ColorIndex 1) để dễ phân biệt
                    centerLine.ColorIndex = 1;
                    space.AppendEntity(centerLine);
                    tr.AddNewlyCreatedDBObject(centerLine, true);
                    ed.WriteMessage(Defs.T("\nĐã tạo tim đường thành công từ lề đã dọn dẹp.", "\nRoad centerline created from the cleaned edges."));
                }
                else
                {
                    // On failure the joined outline is added to the drawing so the user can see
                    // what was tested.
                    space.AppendEntity(sourcePoly);
                    tr.AddNewlyCreatedDBObject(sourcePoly, true);
                    ed.WriteMessage(Defs.T("\nLỗi: Cấu trúc lề không đủ điều kiện (cần 2 nút bịt 7 đoạn).", "\nError: invalid edge structure (2 closed ends of 7 segments required)."));
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Dọn dẹp dữ liệu rác và tạo tim đường cho cấu trúc Cap-Side-Side-Cap
        /// </summary>
        /// <param name="source">Polyline lề đường thô</param>
        /// <returns>Đường tim đường tối ưu hoặc null nếu lỗi</returns>
        public static Polyline CreateFinalCenterline(Polyline source)
        {
            // The cleaned copy is disposed on exit, so poly1 and poly2 copy its points and bulges
            // rather than referencing it.
            using (var cleanSource = CleanPolyline(source))
            {
                int n = cleanSource.NumberOfVertices;
                double tol = 0.01; // Sai số cho phép 10mm

                List<int> capIndices = new List<int>();
                // Indices wrap modulo n, so a cap may straddle the first and last vertex.
                for (int i = 0; i < n; i++)
                {
                    double baseLen = cleanSource.GetLineSegmentAt(i).Length;
                    bool isCap = true;
                    // Kiểm tra 7 đoạn theo quy tắc cấu trúc nút bịt
                    for (int j = 1; j < 7; j++)
                    {
                        // Compares six following segments against segment i, for seven equal
                        // segments in all.
                        if (Math.Abs(cleanSource.GetLineSegmentAt((i + j) % n).Length - baseLen) > tol)
                        {
                            isCap = false;
                            break;
                        }
                    }
                    // With the loop's own i++, this jumps past all seven cap segments so one cap
                    // isn't found again at an offset.
                    if (isCap) { capIndices.Add(i); i += 6; }
                }

                // Only the first two caps are used. Any extra caps are ignored.
                if (capIndices.Count < 2) return null;

                int idx1 = capIndices[0];
                int idx2 = capIndices[1];

                // Sử dụng using cho các Polyline tạm để tránh memory leak
                using (var poly1 = new Polyline())
                using (var poly2 = new Polyline())
                {
                    // Tách mép Trên: Bắt đầu từ đỉnh ngay sau nút bịt 1
                    int start1 = (idx1 + 7) % n;
                    // The loop is inclusive, so the side runs from just after cap 1 up to cap 2's
                    // first vertex. With n = 30, idx1 = 0 and idx2 = 15: start1 = 7 and count1 =
                    // 8, giving vertices 7 to 15.
                    int count1 = (idx2 - start1 + n) % n;
                    for (int i = 0; i <= count1; i++)
                    {
                        int actualIdx = (start1 + i) % n;
                        poly1.AddVertexAt(i, cleanSource.GetPoint2dAt(actualIdx), cleanSource.GetBulgeAt(actualIdx), 0, 0);
                    }

                    // Tách mép Dưới: Bắt đầu từ đỉnh ngay sau nút bịt 2
                    int start2 = (idx2 + 7) % n;
                    // With the same numbers, start2 = 22 and count2 = 8, giving vertices 22 to 29
                    // and then 0.
                    int count2 = (idx1 - start2 + n) % n;
                    for (int i = 0; i <= count2; i++)
                    {
                        int actualIdx = (start2 + i) % n;
                        poly2.AddVertexAt(i, cleanSource.GetPoint2dAt(actualIdx), cleanSource.GetBulgeAt(actualIdx), 0, 0);
                    }

                    // Đồng bộ hướng
                    if (poly1.StartPoint.DistanceTo(poly2.StartPoint) > poly1.StartPoint.DistanceTo(poly2.EndPoint))
                    {
                        poly2.ReverseCurve();
                    }


                    // Tạo tim đường trung gian
                    Polyline res = new Polyline();
                    res.SetDatabaseDefaults();
                    res.Normal = source.Normal;
                    res.Elevation = source.Elevation;

                    // CHIẾN THUẬT ĐỒNG BỘ: Tìm 'Leader' là polyline có nhiều đỉnh hơn
                    // (Vì đa giác tròn phải tạo ra nhiều đỉnh hơn đa giác vuông)
                    Polyline leader = (poly1.NumberOfVertices >= poly2.NumberOfVertices) ? poly1 : poly2;
                    Polyline follower = (leader == poly1) ? poly2 : poly1;

                    for (int i = 0; i < leader.NumberOfVertices; i++)
                    {
                        Point3d p1 = leader.GetPoint3dAt(i);
                        // Uses a perpendicular foot on the other side rather than the matching
                        // vertex index, because the sides can have different vertex counts.
                        Point3d p2 = follower.GetClosestPointTo(p1, false);

                        Point2d midPt = new Point2d((p1.X + p2.X) / 2.0, (p1.Y + p2.Y) / 2.0);

                        // Chỉ thêm vào nếu tim đường không bị xoắn khi vượt qua nút bịt ngắn
                        if (i == 0 || midPt.GetDistanceTo(res.GetPoint2dAt(res.NumberOfVertices - 1)) > 0.01)
                        {
                            res.AddVertexAt(res.NumberOfVertices, midPt, 0, 0, 0);
                        }
                    }
                    // The caller owns res and must add it to the database or dispose it.
                    return res;
                }
            }
        }



        private static Polyline CleanPolyline(Polyline source)
        {
            Polyline dest = new Polyline();
            int n = source.NumberOfVertices;
            double tol = 0.001;
            for (int i = 0; i < n; i++)
            {
                Point2d p = source.GetPoint2dAt(i);
                // Drops vertices within 1 mm of the last kept one. The dropped vertex's bulge is
                // lost.
                if (dest.NumberOfVertices > 0 && p.GetDistanceTo(dest.GetPoint2dAt(dest.NumberOfVertices - 1)) < tol) continue;
                // Drops a final vertex that repeats the first, so the closing segment is not
                // zero-length.
                if (i == n - 1 && p.GetDistanceTo(dest.GetPoint2dAt(0)) < tol) { dest.Closed = true; continue; }
                dest.AddVertexAt(dest.NumberOfVertices, p, source.GetBulgeAt(i), 0, 0);
            }
            dest.Closed = source.Closed || dest.Closed;
            return dest;
        }


    }
}
