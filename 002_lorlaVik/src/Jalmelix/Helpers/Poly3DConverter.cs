/*
 * Replaces selected 3D polylines with flat lightweight polylines in the current space. The CV2D
 * command asks for a selection filtered to polyline entities and passes the ids to Cv3dto2d.
 * Cv3dto2d can also be called directly on any id sequence. For each 3D polyline it copies the
 * vertex X and Y values, layer, color, linetype and closed flag into a new Polyline, appends that
 * polyline and erases the source, all in one committed transaction. IsBetween is a separate
 * point-on-segment test.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Geometry;
using TraceBoundary;
using lorlaVik;
using lorlaVik.AutoCad;

namespace Jalmelix.Helpers;

public static class Poly3DConverter
{
    [CommandMethod("CV2D")]
    public static void Convert3DTo2D()
    {
        var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        var ed = doc.Editor;

        // Hỏi người dùng chọn Polyline 3D
        ed.WriteMessage(Defs.T("\nChọn Polyline3d cần convert: ","\nSelect 3D polylines to convert: "));
        PromptSelectionOptions opt = new PromptSelectionOptions();
        // The "*POLYLINE" wildcard on the entity type also lets lightweight polylines through;
        // Cv3dto2d drops them later through its DXF name and type checks.
        PromptSelectionResult res = ed.GetSelection(opt, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "*POLYLINE") }));
        if (res.Status != PromptStatus.OK) return;


        Cv3dto2d(res.Value.GetObjectIds());

    }
    public static List<ObjectId> Cv3dto2d(this IEnumerable<ObjectId> cspace)
    {
        var doc = EDs.DOC();
        var ed = EDs.ED();

        Database db = doc.Database;
        // When Lics.CheckOnline() is false, nothing is changed and an empty list is returned.
        if (!Lics.CheckOnline()) return new List<ObjectId>();

        List<ObjectId> res = new();
        int count = 0;
        using (doc.LockDocument())
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                foreach (ObjectId id in cspace)
                {
                    // Old-style 2D and 3D polylines both carry the DXF name POLYLINE, so the type
                    // test on the next line is what keeps only the 3D ones.
                    if (id.ObjectClass.DxfName != "POLYLINE") continue;
                    if (tr.GetObject(id, OpenMode.ForRead) is not Polyline3d poly3d) continue;
                    var poly2d = new Polyline();

                    poly2d.SetDatabaseDefaults();
                    poly2d.Layer = poly3d.Layer;
                    poly2d.Color = poly3d.Color;
                    poly2d.Linetype = poly3d.Linetype;
                    poly2d.Closed = poly3d.Closed;

                    // i advances only for real vertices, so the AddVertexAt indices stay
                    // contiguous; Z is dropped and bulge and widths are zero, so every segment is
                    // straight and flat.
                    int i = 0;
                    foreach (ObjectId vid in poly3d)
                    {
                        if (tr.GetObject(vid, OpenMode.ForRead) is not PolylineVertex3d v3d) continue;
                        poly2d.AddVertexAt(i++, new Point2d(v3d.Position.X, v3d.Position.Y), 0, 0, 0);
                    }

                    res.Add(ms.AppendEntity(poly2d));
                    tr.AddNewlyCreatedDBObject(poly2d, true);

                    // The source was opened for read, so it must be upgraded before Erase; the new
                    // polyline was appended first, so its id is already in the result list.
                    poly3d.UpgradeOpen();
                    poly3d.Erase();
                    count++;
                }
                tr.Commit();
            }
        }
        ed.WriteMessage(Defs.T($"\n==> Xong! Đã chuyển {count} đối tượng sang Polyline 2D.", $"\n==> Done! {count} object(s) converted to 2D polylines."));
        return res;
    }
    public static bool IsBetween(this Point3d p,Point3d p1,Point3d p2,Tolerance tol)
    {
        double dist1 = p1.DistanceTo(p2);
        double dist2 = p1.DistanceTo(p);
        double dist3 = p2.DistanceTo(p);
        // True when p lies on segment p1–p2 within tol.EqualPoint: with p1 (0,0) and p2 (10,0), p
        // (4,0) gives 4+6−10 = 0 and passes, while p (4,3) gives 5+6.708−10 ≈ 1.708 and fails.
        return Math.Abs((dist2+dist3) - dist1) <= tol.EqualPoint;
    }

}
