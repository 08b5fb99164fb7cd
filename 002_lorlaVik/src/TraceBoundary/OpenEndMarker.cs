using System.Collections.Generic;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace TraceBoundary
{
    /// <summary>
    /// Đánh dấu transient các đầu mở (vòng tròn đỏ; đầu cụt nối thêm đoạn thẳng vàng).
    /// Transient → không ghi vào bản vẽ, xóa sạch qua Clear().
    /// </summary>
    public static class OpenEndMarker
    {
        static readonly List<Drawable> shown = new List<Drawable>();

        /// <param name="ends">(vị trí gãy, đầu mút, đầu cụt?).</param>
        public static void Show(IEnumerable<(Point3d gap, Point3d end, bool dangling)> ends, double radius)
        {
            // Clears first, so repeated calls never stack markers.
            Clear();
            var tm = TransientManager.CurrentTransientManager;
            var iarr = new IntegerCollection();
            foreach (var e in ends)
            {
                var circle = new Circle(e.gap, Vector3d.ZAxis, radius) { ColorIndex = 1 };
                // Kept in shown so Clear can erase and dispose it. Markers are never added to the
                // database.
                tm.AddTransient(circle, TransientDrawingMode.DirectTopmost, 128, iarr);
                shown.Add(circle);
                // Skips a zero-length line when the end coincides with the gap.
                if (e.dangling && e.end.DistanceTo(e.gap) > 1e-12)
                {
                    var ln = new Line(e.gap, e.end) { ColorIndex = 2 }; // nối từ vị trí gãy ra đầu mút
                    tm.AddTransient(ln, TransientDrawingMode.DirectTopmost, 128, iarr);
                    shown.Add(ln);
                }
            }
        }

        public static void Clear()
        {
            if (shown.Count == 0) return;
            var tm = TransientManager.CurrentTransientManager;
            var iarr = new IntegerCollection();
            foreach (var d in shown)
            {
                // Erase failures are ignored, so every drawable is still disposed and the list
                // emptied.
                try { tm.EraseTransient(d, iarr); } catch { }
                d.Dispose();
            }
            shown.Clear();
        }

        /// <summary>Hiện đánh dấu rồi chờ bấm (Xong/Esc) đúng 1 lần, sau đó xóa đánh dấu.</summary>
        public static void ShowAndWait(Editor ed, IEnumerable<(Point3d gap, Point3d end, bool dangling)> ends,
                                       double radius, string message)
        {
            Show(ends, radius);
            // The finally block always clears the markers and redraws, even on Esc or an
            // exception.
            try
            {
                ed.UpdateScreen();
                var pko = new PromptKeywordOptions(message) { AllowNone = true };
                if (Defs.Vie())
                    pko.Keywords.Add("Exit", "Xong", "Xong");
                else
                    pko.Keywords.Add("Exit", "Exit", "Exit");

                pko.Keywords.Default = "Exit";
                // The result is ignored. Any keyword, Enter or Esc simply ends the wait.
                ed.GetKeywords(pko);
            }
            finally { Clear(); ed.UpdateScreen(); }
        }
    }
}
