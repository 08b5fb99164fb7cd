/*
 * Hides differences between CAD hosts behind one static class. The host kind is detected once from
 * the name of the loaded database-services assembly, and most public methods branch on it. They
 * pass straight through to the host API where that call is used as is, and run a local replacement
 * on the other hosts. The replacements cover idle callbacks, modal windows, command strings, curve
 * intersection, wildcard selection filters, plot device and style names, and per-host registry
 * settings copied once from the shared key. Start-up helpers set the thread's number format,
 * register code pages and load shared dependencies from a sibling folder. Many steps catch their
 * own exceptions and report them through Log rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ClassException = ZwSoft.ZwCAD.Runtime.Exception;

namespace MIVELIA.CadHost
{
    public static class CadHost
    {
        /// <summary>
        /// Stays null until Kind is first read. Detect then runs once and its result is kept for
        /// the process lifetime, so every branch below sees the same host kind.
        /// </summary>
        private static CadKind? _kind;
        public static CadKind Kind
        {
            get
            {
                if (!_kind.HasValue) _kind = Detect();
                return _kind.Value;
            }
        }

        /// <summary>
        /// The four flags are exclusive. A host detected as Other makes all four false, so it takes
        /// the non-AutoCAD path where IsAutoCAD is tested and the non-VinaCAD path where IsVinaCAD
        /// is tested.
        /// </summary>
        public static bool IsAutoCAD => Kind == CadKind.AutoCAD;
        public static bool IsZwcad => Kind == CadKind.ZWCAD;
        public static bool IsVinaCAD => Kind == CadKind.VinaCAD;
        public static bool IsGstarcad => Kind == CadKind.GstarCAD;
        /// <summary>
        /// Name is the enum member text. It appears in every log line and becomes a folder in the
        /// settings registry path, so renaming a CadKind member moves where settings are stored.
        /// </summary>
        public static string Name => Kind.ToString();

        private static CadKind Detect()
        {
            // The simple name of the assembly that supplies DwgVersion at run time picks the host.
            // Prefixes are checked case-insensitively in this order, and a null or unmatched name
            // gives Other.
            string a = typeof(ZwSoft.ZwCAD.DatabaseServices.DwgVersion)
                .Assembly.GetName().Name ?? "";
            if (a.StartsWith("Zw", StringComparison.OrdinalIgnoreCase))
                return CadKind.ZWCAD;
            if (a.StartsWith("GcDbMgd", StringComparison.OrdinalIgnoreCase))
                return CadKind.GstarCAD;
            if (a.StartsWith("acdbmgd", StringComparison.OrdinalIgnoreCase))
                return CadKind.AutoCAD;
            if (a.StartsWith("TD_Mgd", StringComparison.OrdinalIgnoreCase))
                return CadKind.VinaCAD;
            return CadKind.Other;
        }


        // =================== IDLE & MODAL ============================

        private static DispatcherTimer _idleTimer;
        /// <summary>
        /// Handlers registered while IsVinaCAD is true, guarded by locking the list itself. On
        /// other hosts handlers go straight to the host Idle event and never enter this list.
        /// </summary>
        private static readonly List<EventHandler> _idle
            = new List<EventHandler>();

        public static void AddIdle(EventHandler h)
        {
            // A null handler is ignored. Registering the same handler twice makes it run twice per
            // idle pass, both in this list and on the host event.
            if (h == null) return;
            if (!IsVinaCAD) { AcadAddIdle(h); return; }
            lock (_idle) _idle.Add(h);
            if (_idleTimer == null)
            {
                // The timer is created on first use, so it binds to the dispatcher of the thread
                // making that first call. Later AddIdle calls from other threads still tick on
                // that dispatcher. Each tick fires at idle priority roughly every 100 ms and
                // passes a null sender.
                _idleTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle)
                { Interval = TimeSpan.FromMilliseconds(100) };
                _idleTimer.Tick += (s, e) =>
                {
                    EventHandler[] snapshot;
                    // Handlers run from a copy taken under the lock, so a handler may call
                    // RemoveIdle or AddIdle during the tick without disturbing the loop. A handler
                    // removed mid-tick still runs on that tick if it was in the copy.
                    lock (_idle) snapshot = _idle.ToArray();
                    // An empty list stops the timer instead of ticking for nothing. RemoveIdle
                    // never stops it directly; the next tick does, and a later AddIdle restarts
                    // it.
                    if (snapshot.Length == 0) { _idleTimer.Stop(); return; }
                    // Each handler gets its own try, so one that throws is logged and the rest of
                    // the copy still runs.
                    foreach (var x in snapshot)
                        try { x(null, EventArgs.Empty); }
                        catch (Exception ex) { Log("Idle: " + ex.Message); }
                };
            }
            // This restart covers both a freshly created timer and one stopped by the empty-list
            // check.
            if (!_idleTimer.IsEnabled) _idleTimer.Start();
        }

        public static void RemoveIdle(EventHandler h)
        {
            // Pass the same delegate given to AddIdle. Both List.Remove and event removal match by
            // delegate equality and remove one registration per call.
            if (h == null) return;
            if (!IsVinaCAD) { AcadRemoveIdle(h); return; }
            lock (_idle) _idle.Remove(h);
        }

        /// <summary>
        /// Kept out of line so the host Application type is referenced only in this small method.
        /// The method is compiled only when AddIdle takes the non-VinaCAD path; AcadRemoveIdle and
        /// AcadShowModalWindow follow the same pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AcadAddIdle(EventHandler h)
        { ZwSoft.ZwCAD.ApplicationServices.Core.Application.Idle += h; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AcadRemoveIdle(EventHandler h)
        { ZwSoft.ZwCAD.ApplicationServices.Core.Application.Idle -= h; }

        public static bool? ShowModalWindow(Window w)
        {
            // Other hosts use the host's own modal display, owned by the host main window.
            if (!IsVinaCAD) return AcadShowModalWindow(w);
            try
            {
                var main = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                // The main window is a Win32 handle rather than a WPF Window, so ownership is set
                // through the interop helper. Any failure here is ignored and the dialog is shown
                // unowned.
                if (main != IntPtr.Zero) new System.Windows.Interop.WindowInteropHelper(w).Owner = main;
            }
            catch { }
            return w.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool? AcadShowModalWindow(Window w)
        {
            return ZwSoft.ZwCAD.ApplicationServices.Core.Application.ShowModalWindow(
                ZwSoft.ZwCAD.ApplicationServices.Core.Application.MainWindow.Handle, w, false);
        }

        // =================== ENUM tương thích =======================

        public static T EnumByName<T>(params string[] names) where T : struct
        {
            // Returns the bitwise OR of the values of every name that parses for T; names the enum
            // lacks are logged and skipped, so the result is zero when none parse. Example: if T
            // has A = 1 and B = 4 but no C, EnumByName<T>("A", "C", "B") gives 5 and logs C.
            // Enum.Parse here is case-sensitive.
            long v = 0;
            foreach (string n in names)
                try { v |= Convert.ToInt64(Enum.Parse(typeof(T), n)); }
                catch { Log("EnumByName: " + typeof(T).Name + " không có " + n); }
            return (T)Enum.ToObject(typeof(T), v);
        }

        public static ObjectId DimStyleOrCurrent(ObjectId dimStyle)
        {
            // A non-null id is returned unchanged on every host. A null id is also returned
            // unchanged unless IsVinaCAD, where the working database's current dimension style
            // replaces it; if that lookup throws, the null id comes back.
            if (!dimStyle.IsNull || !IsVinaCAD) return dimStyle;
            try
            {
                return HostApplicationServices.WorkingDatabase.Dimstyle;
            }
            catch { return dimStyle; }
        }

        // Trên VinaCAD: bỏ ký tự ^C và tiền tố _ . ' ở đầu mỗi dòng lệnh.
        public static string NormalizeCommand(string s)
        {
            // Other hosts, null and empty strings pass through untouched. Example:
            // "_.LINE\n'_ZOOM" becomes "LINE\nZOOM". The same characters later in a line are kept.
            if (!IsVinaCAD || string.IsNullOrEmpty(s)) return s;
            s = s.Replace("\u0003", "");
            var sb = new StringBuilder(s.Length);
            bool lineStart = true;
            foreach (char c in s)
            {
              // lineStart stays true while prefix characters are skipped, so a run of several
              // prefixes is removed entirely. It turns true again only after a newline or carriage
              // return is copied, so "\r\n" keeps it true.
              if (!lineStart || (c != '_' && c != '.' && c != '\''))
              { sb.Append(c); lineStart = (c == '\n' || c == '\r'); }
          }
          return sb.ToString();
      }

      // Trên VinaCAD tự tính giao của line/arc/circle/polyline theo dung sai
      // 1e-7; không tính được thì dùng IntersectWith gốc.
      public static void IntersectWith(Entity self, Entity other,
          Intersect mode, Point3dCollection points, IntPtr thisGsMarker, IntPtr otherGsMarker)
      {
          // Isect returns early when it handles the pair. If it declines (unsupported entity or a
          // normal not along +Z) or throws, the host method runs with the same arguments. The GS
          // markers are used only by the host call.
          if (IsVinaCAD && points != null)
          {
              try { if (Isect.TryCompute(self, other, mode, points)) return; }
              catch (Exception ex) { Log("IntersectWith: " + ex.Message); }
          }
          try { self.IntersectWith(other, mode, points, thisGsMarker, otherGsMarker); }
          catch (ClassException) { if (!IsVinaCAD) throw; }
      }

      /// <summary>
      /// Intersects lines, arcs, circles and polylines in plan. Each entity is split into El
      /// pieces, every piece of one is paired with every piece of the other, and hits are merged
      /// into the caller's collection. Z is carried into the output but never compared, so pieces
      /// at different elevations still meet.
      /// </summary>
      internal static class Isect
      {
          /// <summary>
          /// A segment uses X0..Z1 and the Ext flags. An arc uses the centre, radius, start angle
          /// and a positive counterclockwise sweep in radians, where a sweep of 2π turns off the
          /// angle test in OnArc.
          /// </summary>
          sealed class El
          {
              public bool IsArc;
              public double X0, Y0, X1, Y1, Z0, Z1;      // line: start/end
              public bool Ext0, Ext1;                     // kéo dài về phía đầu/cuối
              public double Cx, Cy, R, A0, Sweep, Z;      // arc: tâm/bán kính/bắt đầu/quét
          }

          /// <summary>
          /// Tol is a distance in drawing units. InRange and OnArc divide it by the segment length
          /// or radius to get a parameter or angle tolerance.
          /// </summary>
          const double Tol = 1e-7;

          public static bool TryCompute(Entity a, Entity b, Intersect mode, Point3dCollection pts)
          {
              // ExtendThis and ExtendBoth make the self pieces unbounded; ExtendArgument and
              // ExtendBoth do the same for the argument's pieces.
              bool xa = mode == Intersect.ExtendThis || mode == Intersect.ExtendBoth;
              bool xb = mode == Intersect.ExtendArgument || mode == Intersect.ExtendBoth;
              List<El> ea, eb;
              // If either entity fails to build, nothing is added, so the caller falls back to the
              // host method with an untouched collection.
              if (!Build(a, xa, out ea) || !Build(b, xb, out eb)) return false;
              var found = new List<Point3d>();
              foreach (var p in ea) foreach (var q in eb) Pair(p, q, found);
              // A new point is rejected when any point already in the collection, including ones
              // added earlier in this loop, lies within 1e-6 of it in both X and Y; Z is ignored.
              // The method returns true even when nothing is found, so an empty result also skips
              // the host call.
              foreach (var p in found)
              {
                  bool dup = false;
                  foreach (Point3d o in pts)
                      if (Math.Abs(o.X - p.X) < 1e-6 && Math.Abs(o.Y - p.Y) < 1e-6)
                      { dup = true; break; }
                  if (!dup) pts.Add(p);
              }
              return true;
          }

          /// <summary>
          /// Accepts only a normal along +Z. A flipped or tilted arc, circle or polyline makes
          /// Build return false, because their angles and 2D vertices are read here as world XY.
          /// </summary>
          static bool PlanarZ(Vector3d n)
          { return Math.Abs(n.X) < 1e-9 && Math.Abs(n.Y) < 1e-9 && n.Z > 0; }

          static bool Build(Entity e, bool ext, out List<El> res)
          {
              res = new List<El>();
              // A Line gives one segment with both ends extended when ext is set, so it then acts
              // as an infinite line.
              var ln = e as Line;
              if (ln != null)
              {
                  res.Add(new El { X0 = ln.StartPoint.X, Y0 = ln.StartPoint.Y, Z0 = ln.StartPoint.Z,
                      X1 = ln.EndPoint.X, Y1 = ln.EndPoint.Y, Z1 = ln.EndPoint.Z, Ext0 = ext, Ext1 = ext });
                  return true;
              }
              var arc = e as Arc;
              if (arc != null)
              {
                  if (!PlanarZ(arc.Normal)) return false;
                  // The sweep is EndAngle minus StartAngle wrapped into (0, 2π]. Start 350° and
                  // end 10° give 20°, and equal angles give a full 2π. With ext set, the whole
                  // circle is used.
                  double sw = arc.EndAngle - arc.StartAngle; while (sw <= 0) sw += 2 * Math.PI;
                  res.Add(new El { IsArc = true, Cx = arc.Center.X, Cy = arc.Center.Y, Z = arc.Center.Z,
                      R = arc.Radius, A0 = arc.StartAngle, Sweep = ext ? 2 * Math.PI : sw });
                  return true;
              }
              var cr = e as Circle;
              if (cr != null)
              {
                  if (!PlanarZ(cr.Normal)) return false;
                  res.Add(new El { IsArc = true, Cx = cr.Center.X, Cy = cr.Center.Y, Z = cr.Center.Z,
                      R = cr.Radius, A0 = 0, Sweep = 2 * Math.PI });
                  return true;
              }
              var pl = e as Polyline;
              if (pl != null)
              {
                  if (!PlanarZ(pl.Normal)) return false;
                  int n = pl.NumberOfVertices;
                  // An open polyline with n vertices has n - 1 segments; a closed one adds the
                  // segment from the last vertex back to vertex 0 through the modulo below. A
                  // polyline with too few vertices yields no pieces but still counts as built.
                  int segs = pl.Closed ? n : n - 1;
                  double z = pl.Elevation;
                  for (int i = 0; i < segs; i++)
                  {
                      var p0 = pl.GetPoint2dAt(i);
                      var p1 = pl.GetPoint2dAt((i + 1) % n);
                      double dx = p1.X - p0.X, dy = p1.Y - p0.Y, d = Math.Sqrt(dx * dx + dy * dy);
                      // Chords shorter than Tol, such as repeated vertices, are skipped so the
                      // divisions by d stay finite.
                      if (d < Tol) continue;
                      double bu = pl.GetBulgeAt(i);
                      // Bulges under 1e-12 count as straight. Only the start of the first segment
                      // and the end of the last segment of an open polyline extend, so only the
                      // polyline's own ends are lengthened.
                      if (Math.Abs(bu) < 1e-12)
                          res.Add(new El { X0 = p0.X, Y0 = p0.Y, Z0 = z, X1 = p1.X, Y1 = p1.Y, Z1 = z,
                              Ext0 = ext && !pl.Closed && i == 0, Ext1 = ext && !pl.Closed && i == segs - 1 });
                      else
                      {
                          // A bulge is the tangent of a quarter of the included angle, so the
                          // centre lies on the chord's perpendicular at signed distance d(1 -
                          // b²)/(4b) from the midpoint. Example: p0 (0,0), p1 (2,0) and bulge 1
                          // give r2 = 0, centre (1,0), radius 1 and angle π.
                          double r2 = d * (1 - bu * bu) / (4 * bu);
                          double mx = (p0.X + p1.X) / 2 - dy / d * r2;
                          double my = (p0.Y + p1.Y) / 2 + dx / d * r2;
                          double rr = Math.Sqrt((p0.X - mx) * (p0.X - mx) + (p0.Y - my) * (p0.Y - my));
                          double ang = 4 * Math.Atan(bu);
                          // A positive angle runs counterclockwise from p0 and a negative one
                          // counterclockwise from p1, so every arc piece has a counterclockwise
                          // start. In the example, A0 = π and sweep π pass through (1,-1).
                          var s0 = ang > 0 ? p0 : p1;
                          res.Add(new El { IsArc = true, Cx = mx, Cy = my, Z = z, R = rr,
                              A0 = Math.Atan2(s0.Y - my, s0.X - mx), Sweep = Math.Abs(ang) });
                      }
                  }
                  return true;
              }
              // Any other entity type is unsupported, which sends the caller to the host method.
              return false;
          }

          /// <summary>
          /// A line/arc pair always passes the line first. arcIsSelf makes every hit carry the Z of
          /// the self piece, as LineLine and ArcArc also do.
          /// </summary>
          static void Pair(El u, El v, List<Point3d> outp)
          {
              if (!u.IsArc && !v.IsArc) { LineLine(u, v, outp); return; }
              if (!u.IsArc) { LineArc(u, v, outp, false); return; }
              if (!v.IsArc) { LineArc(v, u, outp, true); return; }
              ArcArc(u, v, outp);
          }

          /// <summary>
          /// t is 0 at the segment start and 1 at its end. Tol is scaled to parameter units, so a
          /// 100-unit segment accepts t from -1e-9 to 1 + 1e-9. An extended end drops that bound
          /// entirely.
          /// </summary>
          static bool InRange(double t, double len, bool ext0, bool ext1)
          {
              double tt = Tol / Math.Max(len, Tol);
              return (ext0 || t >= -tt) && (ext1 || t <= 1 + tt);
          }

          static bool OnArc(El a, double x, double y)
          {
              // The point's angle from the centre, minus A0, is wrapped into [0, 2π). It passes
              // when it is within the sweep plus the angular tolerance, or just below 2π, which
              // admits points slightly before the start. Distance from the centre is not checked;
              // callers pass points already on the circle.
              if (a.Sweep >= 2 * Math.PI - 1e-12) return true;
              double d = Math.Atan2(y - a.Cy, x - a.Cx) - a.A0;
              while (d < 0) d += 2 * Math.PI;
              while (d >= 2 * Math.PI) d -= 2 * Math.PI;
              double tol = Tol / Math.Max(a.R, Tol);
              return d <= a.Sweep + tol || d >= 2 * Math.PI - tol;
          }

          static Point3d OnLine(El a, double t)
          {
              return new Point3d(a.X0 + (a.X1 - a.X0) * t, a.Y0 + (a.Y1 - a.Y0) * t,
                  a.Z0 + (a.Z1 - a.Z0) * t);
          }

          /// <summary>
          /// Non-parallel segments are solved with 2D cross products: t and s are the crossing's
          /// parameters along u and v, and it is kept only when both are in range. Parallelism is
          /// judged relative to the lengths, |den| ≤ 1e-12·l1·l2, so the test does not depend on
          /// units.
          /// </summary>
          static void LineLine(El u, El v, List<Point3d> outp)
          {
              double x1 = u.X1 - u.X0, y1 = u.Y1 - u.Y0, x2 = v.X1 - v.X0, y2 = v.Y1 - v.Y0;
              double l1 = Math.Sqrt(x1 * x1 + y1 * y1), l2 = Math.Sqrt(x2 * x2 + y2 * y2);
              if (l1 < Tol || l2 < Tol) return;
              double den = x1 * y2 - y1 * x2;
              double ex = v.X0 - u.X0, ey = v.Y0 - u.Y0;
              if (Math.Abs(den) > 1e-12 * l1 * l2)
              {
                  double t = (ex * y2 - ey * x2) / den, s = (ex * y1 - ey * x1) / den;
                  if (InRange(t, l1, u.Ext0, u.Ext1) && InRange(s, l2, v.Ext0, v.Ext1))
                      outp.Add(OnLine(u, t));
                  return;
              }
              // Parallel lines more than Tol apart give nothing. Collinear ones report each
              // endpoint lying inside the other segment, ignoring extension. Example: u
              // (0,0)-(4,0) and v (2,0)-(6,0) give (2,0) from v's start and (4,0) from u's end.
              if (Math.Abs(ex * y1 - ey * x1) / l1 > Tol) return;
              foreach (double te in new[] { 0.0, 1.0 })
              {
                  double qx = v.X0 + x2 * te, qy = v.Y0 + y2 * te;
                  double t = ((qx - u.X0) * x1 + (qy - u.Y0) * y1) / (l1 * l1);
                  if (InRange(t, l1, false, false)) outp.Add(OnLine(u, t));
                  double px = u.X0 + x1 * te, py = u.Y0 + y1 * te;
                  double s = ((px - v.X0) * x2 + (py - v.Y0) * y2) / (l2 * l2);
                  if (InRange(s, l2, false, false)) outp.Add(OnLine(u, te));
              }
          }

          /// <summary>
          /// Substitutes the line into the circle to get A t² + B t + C = 0. Example: line
          /// (-2,0)-(2,0) and a unit circle at the origin give A = 16, B = -16, C = 3, t = 0.25 and
          /// 0.75, that is (-1,0) and (1,0).
          /// </summary>
          static void LineArc(El l, El c, List<Point3d> outp, bool arcIsSelf)
          {
              double dx = l.X1 - l.X0, dy = l.Y1 - l.Y0, ln = Math.Sqrt(dx * dx + dy * dy);
              if (ln < Tol) return;
              double ex = l.X0 - c.Cx, ey = l.Y0 - c.Cy;
              double A = dx * dx + dy * dy, B = 2 * (ex * dx + ey * dy), C = ex * ex + ey * ey - c.R * c.R;
              double disc = B * B - 4 * A * C, dist = Math.Abs(ex * dy - ey * dx) / ln;
              // A slightly negative discriminant still counts as a tangent when the line lies
              // within Tol of the radius. sq is then 0, and the single root is the foot of the
              // perpendicular.
              if (disc < 0 && Math.Abs(dist - c.R) > Tol) return;
              double sq = disc < 0 ? 0 : Math.Sqrt(disc);
              double[] ts = sq < 1e-15 ? new[] { -B / (2 * A) } : new[] { (-B - sq) / (2 * A), (-B + sq) / (2 * A) };
              foreach (double t in ts)
              {
                  if (!InRange(t, ln, l.Ext0, l.Ext1)) continue;
                  var p = OnLine(l, t);
                  if (!OnArc(c, p.X, p.Y)) continue;
                  outp.Add(arcIsSelf ? new Point3d(p.X, p.Y, c.Z) : p);
              }
          }

          /// <summary>
          /// da is the distance from a's centre to the common chord, and h is half that chord.
          /// Example: centres (0,0) and (8,0), both radius 5, give da = 4, h = 3 and points (4,-3)
          /// and (4,3). Each point must also lie within both sweeps.
          /// </summary>
          static void ArcArc(El a, El b, List<Point3d> outp)
          {
              double dx = b.Cx - a.Cx, dy = b.Cy - a.Cy, d = Math.Sqrt(dx * dx + dy * dy);
              if (d < Tol)
              {
                  // Different radii about one centre never meet. Equal radii mean the same circle,
                  // so only the ends of partial arcs that fall on the other piece are reported,
                  // and a full circle contributes no ends.
                  if (Math.Abs(a.R - b.R) > Tol) return;
                  // trùng tâm: giao nằm ở đầu/cuối cung
                  foreach (var p in new[] { a, b })
                  {
                      var q = (p == a) ? b : a;
                      if (p.Sweep >= 2 * Math.PI - 1e-12) continue;
                      foreach (double ang in new[] { p.A0, p.A0 + p.Sweep })
                      {
                          double x = p.Cx + p.R * Math.Cos(ang), y = p.Cy + p.R * Math.Sin(ang);
                          if (OnArc(q, x, y)) outp.Add(new Point3d(x, y, a.Z));
                      }
                  }
                  return;
              }
              // Centres farther apart than the radius sum, or closer than the radius difference,
              // cannot meet; each limit allows Tol of slack. A near-tangent h2 just below zero is
              // clamped, so one point is reported.
              if (d > a.R + b.R + Tol || d < Math.Abs(a.R - b.R) - Tol) return;
              double da = (a.R * a.R - b.R * b.R + d * d) / (2 * d);
              double h2 = a.R * a.R - da * da;
              double h = h2 > 0 ? Math.Sqrt(h2) : 0;
              double mx = a.Cx + da * dx / d, my = a.Cy + da * dy / d;
              double[][] pts = h < Tol ? new[] { new[] { mx, my } } :
                  new[] { new[] { mx + h * dy / d, my - h * dx / d }, new[] { mx - h * dy / d, my + h * dx / d } };
              foreach (var pt in pts)
                  if (OnArc(a, pt[0], pt[1]) && OnArc(b, pt[0], pt[1]))
                      outp.Add(new Point3d(pt[0], pt[1], a.Z));
          }
      }

      // Trên ZWCAD, SelectAll có thể để lại transaction đang mở: đếm số
      // transaction trước/sau, nếu dư thì chạy GC rồi ghi log phần còn lại.
      public static PromptSelectionResult SelectAll(Editor ed)
      { return SelectAll(ed, null); }

      public static PromptSelectionResult SelectAll(Editor ed, SelectionFilter filter)
      {
          // When IsZwcad is false, the editor result is returned directly.
          if (!IsZwcad)
              return filter != null ? ed.SelectAll(filter) : ed.SelectAll();
          TransactionManager tm = null;
          int before = 0;
          try
          {
              // If the count cannot be read, tm stays null and the selection runs without the
              // check. The selection result is returned whatever the check finds.
              tm = HostApplicationServices.WorkingDatabase.TransactionManager;
              before = tm.NumberOfActiveTransactions;
          }
          catch (Exception ex) { Log("SelectAll: " + ex.Message); }
          PromptSelectionResult res =
              filter == null ? ed.SelectAll() : ed.SelectAll(filter);
          if (tm != null) CloseLeakedTransactions(tm, before);
          return res;
      }

      /// <summary>
      /// Nothing happens unless the count grew. Then a full collection and its finalizers run, the
      /// count is read again, and any excess still open is only logged. Example: before 1, after 2
      /// and still 2 after GC logs one extra.
      /// </summary>
      private static void CloseLeakedTransactions(TransactionManager tm, int before)
      {
          try
          {
              int after = tm.NumberOfActiveTransactions;
              if (after <= before) return;
              GC.Collect();
              GC.WaitForPendingFinalizers();
              int left = tm.NumberOfActiveTransactions;
              if (left > before)
                  Log("SelectAll: còn " + (left - before) + " transaction thừa sau GC"
                      + " (trước " + before + ", sau SelectAll " + after + ")");
          }
          catch (Exception ex) { Log("SelectAll: " + ex.Message); }
      }

      // Trên VinaCAD, giá trị có ký tự đại diện trong bộ lọc được thay bằng
      // danh sách tên thực khớp với mẫu (loại đối tượng, lớp, block, ứng dụng).
      public static SelectionFilter NewSelectionFilter(TypedValue[] values)
      {
          // Off VinaCAD, or for a null array, the filter is built from the values as given. An
          // expansion error falls back to the original array, so only the expansion is lost.
          if (!IsVinaCAD || values == null) return new SelectionFilter(values);
          TypedValue[] shrunk;
          try { shrunk = ExpandWildcards(values); }
          catch (Exception ex)
          { Log("NewSelectionFilter: " + ex.Message); shrunk = values; }
          return new SelectionFilter(shrunk);
      }

      /// <summary>
      /// Keeps the order of the values. Each string value with a wildcard, under the entity-type,
      /// layer, block or registered-application code, is rewritten as a comma list of the real
      /// names it matches; other codes and non-string values are copied. Example: layer "A*" with
      /// layers A1, A2 and B becomes "A1,A2".
      /// </summary>
      private static TypedValue[] ExpandWildcards(TypedValue[] values)
      {
          var db = HostApplicationServices.WorkingDatabase;
          var outp = new List<TypedValue>(values.Length);
          foreach (TypedValue tv in values)
          {
              string s = tv.Value as string;
              // A null working database also leaves the value untouched.
              if (s == null || !HasWildcard(s) || db == null)
              { outp.Add(tv); continue; }
              // Layout "*" khớp mọi bản ghi -> bỏ điều kiện
              if (tv.TypeCode == (int)DxfCode.LayoutName && s.Trim() == "*")
              { continue; }
              IEnumerable<string> names;
              switch (tv.TypeCode)
              {
                  case (int)DxfCode.Start:
                      names = DxfNamesIn(db); break;
                  case (int)DxfCode.LayerName:
                      names = SymbolNames(db, db.LayerTableId); break;
                  case (int)DxfCode.BlockName:
                      names = SymbolNames(db, db.BlockTableId); break;
                  case (int)DxfCode.ExtendedDataRegAppName:
                      names = SymbolNames(db, db.RegAppTableId); break;
                  default:
                      outp.Add(tv); continue;
              }
              // Matching uses WcMatch, so comma lists and ~ negation in the pattern are resolved
              // here, and names differing only in case appear once.
              var hits = names.Where(n => WcMatch(n, s))
                  .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
              if (hits.Count > 0)
                  outp.Add(new TypedValue(tv.TypeCode, string.Join(",", hits)));
              else
                  // Không khớp: thêm giá trị không tồn tại để điều kiện trả false
                  outp.Add(new TypedValue(tv.TypeCode, "MIVELIA_KHONG_KHOP"));
              }
          return outp.ToArray();
      }

      /// <summary>
      /// Only these six characters count. A value whose only special characters are '.' or a
      /// backquote passes through unchanged, although WcToRegex treats both specially.
      /// </summary>
      private static bool HasWildcard(string s)
      { return s.IndexOfAny(new[] { '*', '?', '#', '@', '~', '[' }) >= 0; }

      /// <summary>
      /// Results are cached per native database pointer for 30 seconds. A rebuild reads only layout
      /// blocks and collects the DXF class name of each object in them, added to KnownDxfNames so
      /// common types still match when the drawing has none.
      /// </summary>
      private static IEnumerable<string> DxfNamesIn(Database db)
      {
          KeyValuePair<DateTime, HashSet<string>> cached;
          if (_dxfCache.TryGetValue(db.UnmanagedObject, out cached)
              && (DateTime.Now - cached.Key).TotalSeconds < 30)
              return cached.Value;
          // The set ignores case, so a name found both in the list and in the drawing is kept
          // once.
          var found = new HashSet<string>(KnownDxfNames, StringComparer.OrdinalIgnoreCase);
          using (var tr = db.TransactionManager.StartOpenCloseTransaction())
          {
              var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
              foreach (ObjectId id in bt)
              {
                  var btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                  if (!btr.IsLayout) continue;
                  foreach (ObjectId eid in btr)
                  {
                      string n = eid.ObjectClass.DxfName;
                      if (!string.IsNullOrEmpty(n)) found.Add(n);
                  }
              }
              tr.Commit();
          }
          _dxfCache[db.UnmanagedObject] =
              new KeyValuePair<DateTime, HashSet<string>>(DateTime.Now, found);
          return found;
      }

      // Tên DXF thường gặp, gộp với tên thực có trong bản vẽ
      private static readonly string[] KnownDxfNames = new[]
      {
          "3DFACE", "3DSOLID", "ACAD_PROXY_ENTITY", "ARC", "ARC_DIMENSION", "ATTDEF",
          "ATTRIB", "BODY", "CIRCLE", "DIMENSION", "ELLIPSE", "HATCH", "HELIX",
          "IMAGE", "INSERT", "LEADER", "LIGHT", "LINE", "LWPOLYLINE", "MESH",
          "MLINE", "MULTILEADER", "MTEXT", "OLE2FRAME", "OLEFRAME", "POINT",
          "POLYLINE", "RAY", "REGION", "SECTION", "SHAPE", "SOLID", "SPLINE",
          "SURFACE", "PLANESURFACE", "EXTRUDEDSURFACE", "LOFTEDSURFACE",
          "REVOLVEDSURFACE", "SWEPTSURFACE", "NURBSURFACE", "TABLE", "TEXT",
          "TOLERANCE", "TRACE", "PDFUNDERLAY", "DWFUNDERLAY", "DGNUNDERLAY",
          "VIEWPORT", "WIPEOUT", "XLINE", "AEC_WALL", "AEC_DOOR", "AEC_WINDOW",
          "AEC_SLAB", "AEC_ROOF", "AEC_COLUMN",
      };
      // Cache theo con trỏ Database, hết hạn sau 30s
      private static readonly Dictionary<IntPtr, KeyValuePair<DateTime, HashSet<string>>> _dxfCache
          = new Dictionary<IntPtr, KeyValuePair<DateTime, HashSet<string>>>();

      /// <summary>
      /// Opens every record of the given symbol table read-only through an open-close transaction
      /// and returns their names in iteration order.
      /// </summary>
      private static List<string> SymbolNames(Database db, ObjectId tableId)
      {
          var list = new List<string>();
          using (var tr = db.TransactionManager.StartOpenCloseTransaction())
          {
              var table = (SymbolTable)tr.GetObject(tableId, OpenMode.ForRead);
              foreach (ObjectId id in table)
                  list.Add(((SymbolTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name);
              tr.Commit();
          }
          return list;
      }

      // Nhiều mẫu cách nhau bởi ',', dấu '~' ở đầu mẫu là phủ định
      public static bool WcMatch(string name, string pattern)
      {
          // Returns true as soon as any comma-separated piece agrees: a plain piece must match the
          // whole name, and a ~ piece must not match. Empty pieces are skipped and a null name is
          // tested as empty. Example: WcMatch("WALL", "DOOR,~A*") is true because WALL does not
          // match A*.
          foreach (string raw in pattern.Split(','))
          {
              string p = raw.Trim();
              if (p.Length == 0) continue;
              bool neg = p[0] == '~';
              if (neg) p = p.Substring(1);
              bool m = Regex.IsMatch(name ?? "", WcToRegex(p),
                  RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
              if (neg ? !m : m) return true;
          }
          return false;
      }

      /// <summary>
      /// Anchors both ends and translates each character: * becomes any run, ? one character, # a
      /// digit, @ a letter and . one non-alphanumeric character, while a backquote escapes the next
      /// character. Example: "A#?" becomes "^A[0-9].$".
      /// </summary>
      private static string WcToRegex(string p)
      {
          var sb = new StringBuilder("^");
          for (int i = 0; i < p.Length; i++)
          {
              char ch = p[i];
              if (ch == '`' && i + 1 < p.Length) { sb.Append(Regex.Escape(p[++i].ToString())); continue; }
              switch (ch)
              {
                  case '*': sb.Append(".*"); break;
                  case '?': sb.Append('.'); break;
                  case '#': sb.Append("[0-9]"); break;
                  case '@': sb.Append("[A-Za-z]"); break;
                  case '.': sb.Append("[^A-Za-z0-9]"); break;
                  // A bracket class is copied as is, with a leading ~ negating it and backslashes
                  // doubled, so "[~AB]" becomes "[^AB]". A [ with no closing ] is matched
                  // literally.
                  case '[':
                      int j = p.IndexOf(']', i + 1);
                      if (j < 0) { sb.Append("\\["); break; }
                      string cls = p.Substring(i + 1, j - i - 1);
                      if (cls.StartsWith("~")) cls = "^" + cls.Substring(1);
                      sb.Append('[').Append(cls.Replace("\\", "\\\\")).Append(']');
                      i = j; break;
                  default: sb.Append(Regex.Escape(ch.ToString())); break;
              }
          }
          return sb.Append('$').ToString();
      }

      // ==============================================================
      //  PLOT — đổi tên máy in / bảng màu sang tên có trên CAD đang
      //  chạy. AutoCAD dùng nguyên tên.
      // ==============================================================

      public static bool EnumIs<T>(T value, string name) where T : struct
      {
          // Compares member names ordinally and case-sensitively, so the test needs no
          // compile-time reference to that member. A value with no name fails for any non-null
          // name.
          return string.Equals(Enum.GetName(typeof(T), value), name,
              StringComparison.Ordinal);
      }

      public static DwgVersion CurrentDwgVersion
      {
          // Looked up by name on every read. Enum.Parse throws if the loaded DwgVersion has no
          // member named Current.
          get { return (DwgVersion)Enum.Parse(typeof(DwgVersion), "Current"); }
      }

      public const string DefaultPlotStyle = "monochrome.ctb";

      public static string PdfPlotter
      {
          // Both spellings pass IsPdfPlotter, which compares the stem case-insensitively.
          get { return IsZwcad ? "DWG to PDF.pc5" : "DWG To PDF.pc3"; }
      }

      // .pc3 (AutoCAD) hoặc .pc5 (ZWCAD)
      public static bool IsPlotterConfigFile(string name)
      {
          // The extension comes from Ext, so null, overlong or invalid strings give false.
          string ext = Ext(name);
          return ext.Equals(".pc3", StringComparison.OrdinalIgnoreCase)
              || ext.Equals(".pc5", StringComparison.OrdinalIgnoreCase);
      }

      public static bool IsPdfPlotter(string name)
      {
          return IsPlotterConfigFile(name)
              && Stem(name).Equals("DWG To PDF", StringComparison.OrdinalIgnoreCase);
      }

      // Không dùng Path.GetExtension để chuỗi không phải đường dẫn không gây ngoại lệ
      private static string Ext(string name)
      {
          // Returns "" for null or empty input, more than 260 characters, invalid path characters
          // or a double quote. Otherwise it returns the text from the last dot, unless that dot
          // comes before the last backslash: "C:\x\DWG To PDF.pc3" gives ".pc3", and "C:\a.b\plot"
          // gives "".
          if (string.IsNullOrEmpty(name) || name.Length > 260
              || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || name.IndexOf('"') >= 0)
              return "";
          int dot = name.LastIndexOf('.');
          return dot >= 0 && dot >= name.LastIndexOf('\\') ? name.Substring(dot) : "";
      }

      private static string Stem(string name)
      {
          // Drops everything through the last backslash, then the extension Ext found. When Ext
          // returns empty, only the folder part is removed.
          string ext = Ext(name);
          string baseName = name.Substring(name.LastIndexOf('\\') + 1);
          return ext.Length == 0 ? baseName : baseName.Substring(0, baseName.Length - ext.Length);
      }

      // Máy in: PDF -> PdfPlotter; tên có trong danh sách thiết bị (đúng tên
      // hoặc cùng tên gốc); không có thì PdfPlotter.
      // Bảng màu .ctb/.stb: tên có sẵn, không thì DefaultPlotStyle.
      public static string MapPlotName(string value)
      {
          // When IsAutoCAD, and for null, empty or extension-less values, the value passes
          // through; so does any extension other than .pc3, .pc5, .ctb and .stb. Example:
          // "Plotter.pc3" with "Plotter.pc5" in the device list maps to "Plotter.pc5" through the
          // stem match.
          if (IsAutoCAD || string.IsNullOrEmpty(value)) return value;
          string ext = Ext(value);
          if (ext.Length == 0) return value;
          if (IsPlotterConfigFile(value))
          {
              if (IsPdfPlotter(value)) return PdfPlotter;
              List<string> devices = PlotDevices();
              // An empty device list keeps the value.
              if (devices.Count == 0) return value;
              return devices.FirstOrDefault(d => d.Equals(value, StringComparison.OrdinalIgnoreCase))
                  ?? devices.FirstOrDefault(d => Stem(d).Equals(Stem(value), StringComparison.OrdinalIgnoreCase))
                  ?? PdfPlotter;
          }
          if (ext.Equals(".ctb", StringComparison.OrdinalIgnoreCase)
              || ext.Equals(".stb", StringComparison.OrdinalIgnoreCase))
          {
              // An exact match is returned in the list's own spelling. Otherwise DefaultPlotStyle
              // is used if listed, else the value is kept, and an empty list also keeps it.
              List<string> styles = PlotStyles();
              if (styles.Count == 0) return value;
              string exact = styles.FirstOrDefault(s => s.Equals(value, StringComparison.OrdinalIgnoreCase));
              if (exact != null) return exact;
              return styles.FirstOrDefault(s => s.Equals(DefaultPlotStyle, StringComparison.OrdinalIgnoreCase))
                  ?? value;
          }
          return value;
      }

      /// <summary>
      /// Each list is filled on first use and kept for the process. A failed query caches an empty
      /// list, after which MapPlotName leaves those names unchanged.
      /// </summary>
      private static List<string> _devices, _styles;

      private static List<string> PlotDevices()
      {
          if (_devices == null)
              try { _devices = PlotSettingsValidator.Current.GetPlotDeviceList().Cast<string>().ToList(); }
              catch { _devices = new List<string>(); }
          return _devices;
      }

      private static List<string> PlotStyles()
      {
          if (_styles == null)
              try { _styles = PlotSettingsValidator.Current.GetPlotStyleSheetList().Cast<string>().ToList(); }
              catch { _styles = new List<string>(); }
          return _styles;
      }

      /// <summary>
      /// Relative to the current user's hive; both the source and the destination of the settings
      /// copy live under it.
      /// </summary>
      public const string RegsRoot = "SOFTWARE\\Velrirel\\ObjectARX\\";
      /// <summary>
      /// The value holds the source path and copy time, written at the root of a copied key.
      /// </summary>
      private const string MigratedMarker = "_MIVELIA_CopiedFrom";

      // =============================================================
      //  KHÓA THIẾT LẬP — trên CAD khác AutoCAD, thiết lập nằm dưới
      //  MIVELIA\<tên CAD>\...; lần đầu chép từ khóa cũ (đổi tên máy in/
      //  bảng màu qua MapPlotName). Đường dẫn có SOFTWARE\ giữ nguyên.
      // =============================================================
      public static string SettingsPath(string kpath)
      {
          // When IsAutoCAD, empty paths and any path containing SOFTWARE\ are returned unchanged.
          // Otherwise a per-host path under MIVELIA\<Name> is returned, and copy errors are only
          // logged.
          if (IsAutoCAD || string.IsNullOrEmpty(kpath)) return kpath;
          if (kpath.IndexOf("SOFTWARE\\", StringComparison.OrdinalIgnoreCase) >= 0)
              return kpath;
          string sub = kpath.StartsWith("MIVELIA\\", StringComparison.OrdinalIgnoreCase) ? kpath.Substring(4) : kpath;
          string dst = "MIVELIA\\" + Name + "\\" + sub;
          try { MigrateOnce(RegsRoot + kpath, RegsRoot + dst); }
          catch (Exception ex) { Log("SettingsPath " + kpath + ": " + ex); }
          return dst;
      }

      private static void MigrateOnce(string src, string dst)
      {
          // An existing destination key ends the call, so later SettingsPath calls do no copying
          // and settings changed there are never overwritten.
          using (var chk = Registry.CurrentUser.OpenSubKey(dst)) if (chk != null) return;
          // The destination is created before the source is opened. A missing source therefore
          // still leaves an empty destination, and no later copy is attempted.
          using (var to = Registry.CurrentUser.CreateSubKey(dst))
          using (var from = Registry.CurrentUser.OpenSubKey(src))
          {
              if (from == null) { Log("Tạo mới " + dst + " (không có " + src + ")"); return; }
              var n = CopyTree(from, to);
              to.SetValue(MigratedMarker, src + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                  RegistryValueKind.String);
              Log("Đã chép " + n + " giá trị " + src + " → " + dst);
          }
      }

      /// <summary>
      /// Copies each value with its registry kind and with environment references left unexpanded.
      /// String values pass through MapPlotName and each rename is logged, while multi-string and
      /// binary values are copied as they are. A failing value or branch is logged and skipped, and
      /// the count covers values copied in this key and all copied branches.
      /// </summary>
      private static int CopyTree(RegistryKey from, RegistryKey to)
      {
          int n = 0;
          foreach (var name in from.GetValueNames())
              try {
                  var kind = from.GetValueKind(name);
                  object val = from.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                  var strVal = val as string;
                  if (strVal != null)
                  {
                      string mapped = MapPlotName(strVal);
                      if (mapped != strVal) Log("  " + name + ": " + strVal + " → " + mapped);
                      val = mapped;
                  }
                  to.SetValue(name, val, kind);
                  n++;
              }
              catch (Exception ex) { Log("  bỏ qua " + name + ": " + ex.Message); }
          foreach (var sub in from.GetSubKeyNames())
              try
              {
                  using (var f = from.OpenSubKey(sub))
                  using (var t = to.CreateSubKey(sub))
                    if (f != null && t != null) n += CopyTree(f, t);
              }
              catch (Exception ex) { Log("  bỏ qua nhánh " + sub + ": " + ex.Message); }
          return n;
      }

      // =================== TIỆN ÍCH KHÁC ============================

      // Trên VinaCAD: đưa focus về cửa sổ bản vẽ đang hoạt động (MDI)
      [DllImport("user32.dll")]
      private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc cb, IntPtr lParam);
      [DllImport("user32.dll", CharSet = CharSet.Unicode)]
      private static extern int GetClassName(IntPtr hWnd, StringBuilder sb, int max);
      [DllImport("user32.dll")]
      private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr w, IntPtr l);
      [DllImport("user32.dll")]
      private static extern IntPtr SetFocus(IntPtr hWnd);
      [DllImport("user32.dll")]
      private static extern bool SetForegroundWindow(IntPtr hWnd);
      private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

      /// <summary>
      /// Acts only when IsVinaCAD. It sends message 0x0229 to the first descendant of the main
      /// window whose class is MDIClient and focuses a non-zero reply. Without one, the main window
      /// is focused after being brought forward.
      /// </summary>
      public static void FocusDrawing()
      {
          if (!IsVinaCAD) return;
          try
          {
              var main = Process.GetCurrentProcess().MainWindowHandle;
            if (main == IntPtr.Zero) return;
            IntPtr mdi = IntPtr.Zero;
            // The callback runs synchronously inside EnumChildWindows, so mdi is set before it is
            // read below, and returning false ends the enumeration.
            EnumChildWindows(main, (h, l) =>
            {
                var cls = new StringBuilder(64);
                GetClassName(h, cls, cls.Capacity);
                if (cls.ToString() == "MDIClient") { mdi = h; return false; }
                return true;
            }, IntPtr.Zero);
            IntPtr doc = mdi == IntPtr.Zero ? IntPtr.Zero
                : SendMessage(mdi, 0x0229, IntPtr.Zero, IntPtr.Zero);
            SetForegroundWindow(main);
            SetFocus(doc != IntPtr.Zero ? doc : main);
          }
          catch (Exception ex) { Log("FocusDrawing: " + ex.Message); }
      }

      /// <summary>
      /// Writes one line per call: local timestamp, host Name in brackets, then the message. A file
      /// over 1 MiB is deleted before the append, so the log restarts instead of growing. Every
      /// failure is swallowed, so Log is safe to call from catch blocks.
      /// </summary>
      public static void Log(string message)
      {
          try
          {
              string dir = Path.Combine(Environment.GetFolderPath(
                  Environment.SpecialFolder.LocalApplicationData), "MIVELIA");
              Directory.CreateDirectory(dir);
              string file = Path.Combine(dir, "CadHost.log");
              if (File.Exists(file) && new FileInfo(file).Length > 1024 * 1024)
                  File.Delete(file);
              File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                  + " [" + Name + "] " + message + Environment.NewLine);
          }
          catch { }
      }

      // Trên CAD khác AutoCAD: dùng dấu '.' làm dấu thập phân cho luồng hiện tại
      public static void UseAutoCADNumberFormat()
      {
          // Affects only the calling thread's CurrentCulture. Example: under a culture with ','
          // for decimals and '.' for grouping, double.Parse("1.5") gives fifteen; after the swap
          // it gives one and a half. Other culture settings are kept by cloning.
          try
          {
              if (IsAutoCAD) return;
              Thread thread = Thread.CurrentThread;
              CultureInfo culture = thread.CurrentCulture;
              if (culture.NumberFormat.NumberDecimalSeparator == ".") return;
              var fixedCulture = (CultureInfo)culture.Clone();
              fixedCulture.NumberFormat.NumberDecimalSeparator = ".";
              fixedCulture.NumberFormat.NumberGroupSeparator = ",";
              thread.CurrentCulture = fixedCulture;
              Log("UseAutoCADNumberFormat: " + culture.Name + " thập phân \""
                  + culture.NumberFormat.NumberDecimalSeparator + "\" → \".\"");
          }
          catch (Exception ex) { Log("UseAutoCADNumberFormat: " + ex.Message); }
      }

      private static bool _codePages;

      // Trên .NET 5+: đăng ký bảng mã Windows (CodePagesEncodingProvider)
      public static void EnsureCodePages()
      {
          // Runs at most once per process; the flag is set before any work, so a skipped or failed
          // attempt is not retried. .NET Framework reports major version 4 and stops here.
          // Otherwise the provider is found by name through reflection, so no compile-time
          // reference is needed.
          if (_codePages) return;
          _codePages = true;
          try
          {
              if (Environment.Version.Major < 5) return;
              Type providerType = Type.GetType("System.Text.CodePagesEncodingProvider, System.Text.Encoding.CodePages");
              PropertyInfo instance = providerType == null ? null
                  : providerType.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public);
              var provider = instance == null ? null : instance.GetValue(null, null) as EncodingProvider;
              if (provider == null)
              {
                  Log("EnsureCodePages: không thấy CodePagesEncodingProvider (CLR " + Environment.Version + ")");
                  return;
              }
              Encoding.RegisterProvider(provider);
              Log("EnsureCodePages: đã đăng ký bảng mã Windows (CLR " + Environment.Version + ")");
          }
          catch (Exception ex) { Log("EnsureCodePages: " + ex.Message); }
      }

      [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
      private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);
      private const uint LoadWithAlteredSearchPath = 0x00000008;

      private static readonly HashSet<string> _sharedDirs
            = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      /// <summary>Nạp thư viện dùng chung từ thư mục ..\..\Windows cạnh plugin:
      /// resolve assembly managed, nạp sẵn DLL native.</summary>
      public static void EnsureDependencies(Assembly plugin)
      {
          // A plugin in X\Plugins\Host gives the shared folder X\Windows. A missing folder, or one
          // equal to the plugin folder, ends the work. Each folder is added to _sharedDirs once
          // per process, so repeated calls add no duplicate resolvers, and all exceptions are
          // swallowed silently.
          UseAutoCADNumberFormat();
          EnsureCodePages();
          try
          {
              string dir = Path.GetDirectoryName(plugin.Location) ?? "";
              string shared = Path.GetFullPath(Path.Combine(dir, "..", "..", "Windows"));
              if (!Directory.Exists(shared) || shared.TrimEnd('\\')
                  .Equals(dir.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) return;
              lock (_sharedDirs) if (!_sharedDirs.Add(shared)) return;
              // Maps a requested assembly's simple name to <name>.dll in the shared folder,
              // ignoring version and culture. It returns null when no such file exists, so other
              // resolvers can try.
              AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
              {
                  string asmName = new AssemblyName(e.Name).Name;
                  string cand = Path.Combine(shared, asmName + ".dll");
                  if (!File.Exists(cand)) return null;
                  return Assembly.LoadFrom(cand);
              };
              // Native DLLs are loaded up front with the altered search path, so their own
              // dependencies are looked up from the shared folder first. Managed files are left to
              // the resolver.
              foreach (var dll in Directory.GetFiles(shared, "*.dll"))
                  if (!IsManaged(dll))
                      LoadLibraryEx(dll, IntPtr.Zero, LoadWithAlteredSearchPath);
              if (IsVinaCAD) PreloadShadowedByHost(shared);
          }
          catch { }
      }

      // Nạp sẵn bản trong thư mục dùng chung khi thư mục CAD có bản .NET Core cùng tên
      private static void PreloadShadowedByHost(string shared)
      {
          // Considers managed DLLs in the shared folder whose file name also exists in the host's
          // base folder, where NeedsNetCore holds for the host copy. Unless an assembly with that
          // simple name is already loaded, the shared copy is loaded now. Errors are logged per
          // file.
          string host = AppDomain.CurrentDomain.BaseDirectory ?? "";
          foreach (var dll in Directory.GetFiles(shared, "*.dll"))
              try
              {
                  string local = Path.Combine(host, Path.GetFileName(dll));
                  if (!File.Exists(local) || !IsManaged(dll)
                      || !NeedsNetCore(local)) continue;
                  string name = AssemblyName.GetAssemblyName(dll).Name;
                  if (AppDomain.CurrentDomain.GetAssemblies().Any(a =>
                      string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)))
                      continue;
                  Assembly.LoadFrom(dll);
                  Log("Nạp sẵn " + dll + " (thư mục CAD có bản .NET Core cùng tên)");
              }
              catch (Exception ex)
              { Log("PreloadShadowedByHost " + dll + ": " + ex.Message); }
      }

      // Assembly tham chiếu System.Runtime hoặc netstandard >= 2.1
      private static bool NeedsNetCore(string dll)
      {
          // True when any reference is System.Runtime, or netstandard at version 2.1 or higher. &&
          // binds tighter than ||, so the version test applies only to netstandard. Any load or
          // read failure gives false.
          try
          {
              return Assembly.ReflectionOnlyLoadFrom(dll).GetReferencedAssemblies().Any(r =>
                  string.Equals(r.Name, "System.Runtime", StringComparison.OrdinalIgnoreCase)
                  || string.Equals(r.Name, "netstandard", StringComparison.OrdinalIgnoreCase)
                     && r.Version != null && r.Version >= new Version(2, 1));
          }
          catch { return false; }
      }

      private static bool IsManaged(string dll)
      {
          try
          {
              using (var fs = new FileStream(dll, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
              using (var br = new BinaryReader(fs))
              {
                  // Follows fixed offsets in the PE headers: at least 64 bytes and the expected
                  // two-byte signature, then the 32-bit header offset stored at byte 60.
                  if (fs.Length < 64 || br.ReadUInt16() != 0x5A4D) return false;
                  fs.Position = 60;
                  int pe = br.ReadInt32();
                  // The header offset must lie inside the file with room for the fields read next;
                  // otherwise the file counts as unmanaged.
                  if (pe <= 0 || pe + 24 > fs.Length) return false;
                  fs.Position = pe;
                  if (br.ReadUInt32() != 0x00004550) return false;
                  fs.Position = pe + 24;
                  // The magic value selects 112 or 96 bytes of preceding fields. A nonzero 32-bit
                  // value at the final offset marks the file as managed, and any read error or
                  // short file gives false.
                  ushort magic = br.ReadUInt16();
                  long cli = pe + 24 + (magic == 0x20B ? 112 : 96) + 112;
                  if (cli + 8 > fs.Length) return false;
                  fs.Position = cli;
                  return br.ReadUInt32() != 0;
              }
          }
          catch { return false; }
      }
  }
}
