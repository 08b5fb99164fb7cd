/*
 * Tests for the trace commands, run against drawings built in memory or typed into the host as
 * command scripts. Options saves the trace settings that the commands read, and every test calls
 * it first, so a test never inherits settings left by another. Most tests build a Database with
 * Drawing and call a command's private steps through reflection inside InDocument. InDocument
 * opens that database as the active document and captures the command line's text. The others run
 * a whole script through HostScript or the host program and then inspect the drawing it leaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using lorlaVik.AutoCad;
using MIVELIA.TraceBoundary.Acad;
using TraceBoundary;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using Assert = Xunit.Assert;
using CoreApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace Program.Tests
{
    /// <summary>
    /// The trace jobs. TB, TJ/TO and TBP/TP name WPF types in their command methods: their chains are
    /// run from where the command leaves its WPF-free start, with the drawing open in the host.
    /// </summary>
    public class TraceJobTests
    {
        // A 10x10 square whose right side is a half circle outwards (bulge 1); an island, a circle
        // of radius 1 at (3,5); a line x=5 crossing the bottom side and stopping 0.3 short of the top.
        const double Left = 50, Right = 50 + Math.PI * 12.5;

        /// <summary>
        /// The same drawing as Input, typed as host commands, for tests that run the whole host
        /// rather than a built Database.
        /// </summary>
        const string InputScript = "PLINE\n0,0\n10,0\nB\n1\n10,10\n0,10\nC\nCIRCLE\n3,5\n1\nLINE\n5,-2\n5,9.7\n\n";

        /// <summary>
        /// Builds new entities on every call, since a test appends them to its own database. Vertex
        /// 1 carries bulge 1, and a bulge is tan of a quarter of the sweep angle, so the segment
        /// from (10,0) to (10,10) sweeps 180 degrees. It turns counter-clockwise and so bulges out
        /// to x = 15, which gives the area Right = 50 + 12.5π.
        /// </summary>
        static Entity[] Input()
        {
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(10, 0), 1, 0, 0);
            pl.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(0, 10), 0, 0, 0);
            pl.Closed = true;
            return new Entity[] { pl, new Circle(new Point3d(3, 5, 0), Vector3d.ZAxis, 1), new Line(new Point3d(5, -2, 0), new Point3d(5, 9.7, 0)) };
        }

        static Database Drawing(params Entity[] ents)
        {
            // A fresh database with its default tables and no document, so entities can be added
            // before the host opens it.
            var db = new Database(true, true);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // Entities go into the current space in argument order; tests rely on this order
                // when they Skip(3) the input entities.
                foreach (Entity e in ents)
                {
                    space.AppendEntity(e);
                    tr.AddNewlyCreatedDBObject(e, true);
                }
                tr.Commit();
            }
            return db;
        }

        static List<Entity> Entities(Database db)
        {
            // ToList runs inside the using block because Select is lazy; enumerating it after the
            // transaction ends would read through a closed transaction.
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
        }

        /// <summary>
        /// Rounds each area, then sorts, so two sets compare equal whatever order the entities come
        /// in and despite small floating-point error.
        /// </summary>
        static double[] Areas(IEnumerable<double> a, int digits = 6) => a.Select(x => Math.Round(x, digits)).OrderBy(x => x).ToArray();

        static TbTraceOptions Options(double gap, bool hatch = false, bool label = false, OpenEndMarkKind mark = OpenEndMarkKind.Entity)
        {
            // Cache is turned off and the options are saved, so the command, which reads the saved
            // settings, sees exactly these values.
            var o = new TbTraceOptions { Gap = gap, OutHatch = hatch, OutLabel = label, MarkKind = mark, Cache = false };
            o.Save();
            return o;
        }

        /// <summary>Runs part of a command's chain with the drawing open in the host as the active document; returns the command line's text.</summary>
        static string InDocument(Database db, Action<Editor> run)
        {
            var output = new StringWriter();
            // Points the command line at an empty reader, so a prompt reached by mistake reads no
            // input, and collects its output for the test to search.
            CommandLine.Reset(new StringReader(""), output);
            var doc = CoreApp.DocumentManager.Open(db, "Trace.dwg");
            try { run(doc.Editor); }
            finally { CoreApp.DocumentManager.Close(doc); }
            return output.ToString();
        }

        /// <summary>
        /// Reflection reaches private static helpers of MyCommands. A renamed method makes
        /// GetMethod return null and the call fail, and an exception thrown inside the method
        /// arrives wrapped in TargetInvocationException.
        /// </summary>
        static object Call(string method, params object[] args) =>
            typeof(MyCommands).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        /// <summary>TB (outside false) and TJ/TO (true) once the objects are selected: MyCommands.TraceSelectionWithMivelia.</summary>
        static string TraceSelection(Database db, bool outside)
        {
            // Every entity in the drawing is passed as the selection.
            ObjectId[] ids = Entities(db).Select(e => e.ObjectId).ToArray();
            // The assertion inside the callback requires the step to report success while the
            // document is still open.
            return InDocument(db, ed => Assert.True((bool)Call("TraceSelectionWithMivelia", ids, outside, ed, db)));
        }

        [Fact]
        public void TB_TracesEachArea_ArcShareIncluded_GapClosed_IslandSubtractedInHatchAndLabel()
        {
            // A gap of 0.5 is wider than the 0.3 left between the line's end at y = 9.7 and the
            // top side, so the line splits the square into two areas.
            Options(0.5, hatch: true, label: true);
            Database db = Drawing(Input());
            string output = TraceSelection(db, false);

            // Skip(3) drops the square, the circle and the line, leaving only what the trace
            // appended.
            var added = Entities(db).Skip(3).ToList();
            // Left is 5 x 10 = 50, Right is 50 + 12.5π ≈ 89.27, and the island's own area is π.
            Assert.Equal(Areas(new[] { Math.PI, Left, Right }), Areas(added.OfType<Polyline>().Select(p => p.Area)));
            Assert.Equal(Areas(new[] { Math.PI, Left - Math.PI, Right }), Areas(added.OfType<Hatch>().Select(h => h.Area)));
            // The left label is 50 − π ≈ 46.86. The total in the output is 3.14 + 46.86 + 89.27 =
            // 139.27, so the island counts once, as an area of its own.
            Assert.Equal(new[] { "3.14", "46.86", "89.27" }, added.OfType<DBText>().Select(t => t.TextString).OrderBy(s => s));
            Assert.Contains("3 closed area(s), total area 139.270 (islands subtracted)", output);
        }

        [Fact]
        public void TJ_TracesTheOutsideBoundaryWithItsArc_AndHatchesItWhole()
        {
            Options(0.5, hatch: true);
            Database db = Drawing(Input());
            TraceSelection(db, true);

            var added = Entities(db).Skip(3).ToList();
            var outer = Assert.Single(added.OfType<Polyline>());
            // The outside boundary is the whole square plus the half disc: 100 + 12.5π ≈ 139.27.
            Assert.Equal(Math.Round(100 + Math.PI * 12.5, 6), Math.Round(outer.Area, 6));
            // A maximum bulge magnitude of 1 shows the outline keeps the half circle as one arc
            // segment rather than many short lines.
            Assert.Equal(1, Enumerable.Range(0, outer.NumberOfVertices).Max(i => Math.Abs(outer.GetBulgeAt(i))), 9);
            // The hatch has the full outline's area, so no island is cut from it.
            Assert.Equal(Math.Round(outer.Area, 6), Math.Round(Assert.Single(added.OfType<Hatch>()).Area, 6));
        }

        [Fact]
        public void TB_TJ_EditorEngine_TraceBoundaryAndTraceOutsideBoundaryOfTheSelection()
        {
            Options(0.5);
            Database db = Drawing(Input());
            var ids = new ObjectIdCollection(Entities(db).Select(e => e.ObjectId).ToArray());
            DBObjectCollection inside = null, outside = null;
            // Each call gets its own clone, so the two traces never share one collection.
            InDocument(db, ed => { inside = ids.Clone().TraceBoundary(5); outside = ids.Clone().TraceOutsideBoundary(5); });

            // Outer rings only; the circle becomes a ten-sided polygon, the bulge's arc is kept.
            Assert.Equal(Areas(new[] { 5 * Math.Sin(Math.PI / 5), Left, Right }, 4), Areas(inside.Cast<Curve>().Select(c => c.Area), 4));
            Assert.Equal(Math.Round(100 + Math.PI * 12.5, 6), Math.Round(Assert.Single(outside.Cast<Curve>()).Area, 6));
        }

        [Fact]
        public void TJ_EditorEngine_TwoSeparateSquares_GiveOneOutlineEach()
        {
            Options(0.5);
            Polyline Square(double x)
            {
                var pl = new Polyline();
                foreach (var p in new[] { new Point2d(x, 0), new Point2d(x + 10, 0), new Point2d(x + 10, 10), new Point2d(x, 10) })
                    pl.AddVertexAt(pl.NumberOfVertices, p, 0, 0, 0);
                pl.Closed = true;
                return pl;
            }
            // The squares span x 0 to 10 and x 20 to 30, 10 units apart, so each keeps its own
            // outline.
            Database db = Drawing(Square(0), Square(20));
            var ids = new ObjectIdCollection(Entities(db).Select(e => e.ObjectId).ToArray());
            DBObjectCollection outside = null;
            InDocument(db, ed => outside = ids.Clone().TraceOutsideBoundary(5));

            Assert.Equal(new[] { 100.0, 100.0 }, Areas(outside.Cast<Curve>().Select(c => c.Area)));
        }

        [Fact]
        public void TBP_PicksInTwoAreas_AddsEachBoundaryAndItsIsland()
        {
            TbTraceOptions opt = Options(0.5, hatch: true);
            Database db = Drawing(Input());
            InDocument(db, ed =>
            {
                // The tracer comes from the private GetTracer step with the saved options and the
                // command name "TP".
                var tracer = (BoundaryTracer)Call("GetTracer", db, null, opt, "TP", ed);
                // (1,1) lies in the left area; (14,5) lies in the half-disc part of the right
                // area, between x = 10 and x = 15.
                foreach (var p in new[] { new Point3d(1, 1, 0), new Point3d(14, 5, 0) })
                {
                    // Pick points are taken as UCS coordinates and mapped through the current UCS
                    // matrix before tracing.
                    var res = tracer.TraceAt(p.TransformBy(ed.CurrentUserCoordinateSystem));
                    Assert.True(res.Found);
                    TraceOutput.Append(db, BoundaryTracer.ToPolylines(res, opt.Nested), new[] { TraceOutput.FromResult(res) }, opt);
                }
                // A pick outside every boundary reports Found false.
                Assert.False(tracer.TraceAt(new Point3d(20, 20, 0)).Found);
            });

            var added = Entities(db).Skip(3).ToList();
            Assert.Equal(Areas(new[] { Math.PI, Left, Right }), Areas(added.OfType<Polyline>().Select(p => p.Area)));
            // Polylines include the island's circle outline (area π), but the hatches number only
            // two, with the island cut from the left one.
            Assert.Equal(Areas(new[] { Left - Math.PI, Right }), Areas(added.OfType<Hatch>().Select(h => h.Area)));
        }

        // An L of a line and a polyline whose far end stops 1 short of the line's start.
        const string OpenL = "LINE\n0,0\n10,0\n10,10\n\nPLINE\n10,10\n0,10\n0,1\n\n";

        [Fact]
        public void TBHO_MarksEachOpenEndWithACircleOnItsLayer()
        {
            // A gap of 0.01 is far below the 1-unit opening, so the L stays open and both loose
            // ends get marked.
            Options(0.01);
            // The LINE part of OpenL draws two lines, (0,0)-(10,0) and (10,0)-(10,10), and the
            // polyline ends at (0,1); the free ends are therefore (0,0) and (0,1).
            string output = HostScript.Run(OpenL + "TBHO\nALL\n\n");

            Assert.Contains("2 open end(s) marked on layer MIVELIA-TB-HO", output);
            var marks = Entities(HostScript.Drawing).OfType<Circle>().ToList();
            Assert.Equal(new[] { "0,0", "0,1" }, marks.Select(c => c.Center.X + "," + c.Center.Y).OrderBy(s => s));
            Assert.All(marks, c => Assert.Equal("MIVELIA-TB-HO", c.Layer));
        }

        /// <summary>Notes, at each line read, how many transient circles mark the open ends (x = 0).</summary>
        sealed class MarksWatch : StringReader
        {
            public readonly List<int> Seen = new List<int>();
            public MarksWatch(string s) : base(s) { }
            public override string ReadLine()
            {
                // Counting happens before the base read, so entry i records the marks on screen
                // just before line i is consumed.
                Seen.Add(TransientManager.CurrentTransientManager.Transients.OfType<Circle>().Count(c => c.Center.X == 0));
                return base.ReadLine();
            }
        }

        [Fact]
        public void TBHO_TransientMarks_KeptUntilEnter()
        {
            Options(0.01, mark: OpenEndMarkKind.Transient);
            var input = new MarksWatch(OpenL + "TBHO\nALL\n\n\n");
            // The flag is set only for this run and cleared in finally, so later tests see it
            // false even if the run throws.
            Lics.StoreSessionOk = true;
            try { ZwCAD.Host.Program.Run(new[] { typeof(MyPlugin).Assembly.Location }, input, new StringWriter()); }
            finally { Lics.StoreSessionOk = false; }

            // Lines 0-9 draw, 10-12 are TBHO, ALL and the end of the selection; 13 is the Enter.
            Assert.Equal(0, input.Seen[12]);
            // The two marks are present while the command waits for the Enter.
            Assert.Equal(2, input.Seen[13]);
            // The last entry comes from a read after the Enter, by which time the marks are gone.
            Assert.Equal(0, input.Seen.Last());
        }

        [Fact]
        public void TBDistanceAndTBSET_SettingsReadByTheNextTrace()
        {
            // The saved gap of 0.01 would leave the line's 0.3 opening unclosed; only the scripted
            // TBDistance of 0.5 can make three areas.
            Options(0.01, label: true);
            HostScript.Run(InputScript + "TBDistance\n0.5\n-TBSET\nIslands\nExit\n");
            TraceSelection(HostScript.Drawing, false);

            // The gap of 0.3 closes (three areas); the island is no longer subtracted from the label.
            var labels = Entities(HostScript.Drawing).OfType<DBText>().Select(t => t.TextString).OrderBy(s => s);
            // With islands turned off, the left label is the full 5 x 10 = 50.00 rather than
            // 46.86.
            Assert.Equal(new[] { "3.14", "50.00", "89.27" }, labels);
        }

        [Fact]
        public void TBSET_VietnameseLocalKeywords_ChangeTheSameSettings()
        {
            Options(0.01);
            // The language value is set back to ENG in finally, so a failure cannot leave later
            // tests prompting with local keywords.
            lorlaVik.Regs.Set(Defs.kpath, "Language", "VIE");
            try { HostScript.Run("-TBSET\nDao\nKhe\n0.3\nThoat\n"); }
            finally { lorlaVik.Regs.Set(Defs.kpath, "Language", "ENG"); }

            // Load reads back what the script saved, so the assertions check the persisted
            // settings and not the command's in-memory state.
            TbTraceOptions o = TbTraceOptions.Load();
            Assert.False(o.Islands);
            Assert.Equal(0.3, o.Gap);
        }
    }
}
