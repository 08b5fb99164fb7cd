/*
 * Drives the drawing jobs through HostScript.Run with a script: PLINE commands draw the input,
 * then the job's command name and its prompt answers follow, and each test reads back the entities
 * in the current space and, where it checks a message, the text the run printed. Pline turns point
 * lists into PLINE input, P builds points from coordinate pairs, and ArcThenLine, Cap and
 * RoadOutline build test shapes. Entities reads the result and Near compares points. Counts such
 * as Assert.Equal(2, all.Count) hold only if the current space contains just what the test's own
 * script drew.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using CoreApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace Program.Tests
{
    /// <summary>The drawing jobs LTA, FitC, CV2D, GV, FR, CTL and CTL2 through the host's command loop.</summary>
    public class DrawingJobTests
    {
        /// <summary>
        /// Formats with the invariant culture so the decimal separator is always a dot and cannot
        /// clash with the comma between X and Y; six decimals at most, so (30,0) is written "30,0".
        /// "C" closes the polyline, while an empty line ends it open.
        /// </summary>
        static string Pline(IEnumerable<Point2d> pts, bool close) =>
            "PLINE\n" + string.Concat(pts.Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}\n", p.X, p.Y))) + (close ? "C\n" : "\n");

        /// <summary>
        /// Pairs consecutive values: P(0,0,10,0) gives (0,0) and (10,0); a trailing odd value is
        /// dropped by the integer division.
        /// </summary>
        static IEnumerable<Point2d> P(params double[] xy) =>
            Enumerable.Range(0, xy.Length / 2).Select(i => new Point2d(xy[2 * i], xy[2 * i + 1]));

        /// <summary>20 points on a quarter circle of radius 50 about the origin, then 10 points along a straight line.</summary>
        static List<Point2d> ArcThenLine() =>
            Enumerable.Range(0, 20).Select(i => new Point2d(50 * Math.Cos(Math.PI / 2 * i / 19), 50 * Math.Sin(Math.PI / 2 * i / 19)))
                .Concat(Enumerable.Range(1, 10).Select(k => new Point2d(-5 * k, 50))).ToList();

        /// <summary>The six inner points of a half circle of radius 5 from angle a0 (degrees): seven equal segments.</summary>
        static IEnumerable<Point2d> Cap(double cx, double cy, double a0) =>
            Enumerable.Range(1, 6).Select(k => new Point2d(cx + 5 * Math.Cos((a0 + k * 180.0 / 7) * Math.PI / 180), cy + 5 * Math.Sin((a0 + k * 180.0 / 7) * Math.PI / 180)));

        /// <summary>Road 0..100 wide 0..10 with a seven-segment cap at each end.</summary>
        static List<Point2d> RoadOutline() =>
            P(0, 0, 40, 0, 70, 0, 100, 0).Concat(Cap(100, 5, -90)).Concat(P(100, 10, 60, 10, 0, 10)).Concat(Cap(0, 5, 90)).ToList();

        /// <summary>
        /// Lists every object in the current space, in the space's own order, cast to Entity; tests
        /// index into it (all[1]) relying on that order.
        /// </summary>
        static List<Entity> Entities()
        {
            // Only reads, so the transaction is disposed without a commit.
            using (var tr = HostScript.Drawing.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(HostScript.Drawing.CurrentSpaceId, OpenMode.ForRead);
                return space.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
            }
        }

        /// <summary>
        /// Compares X and Y only, strictly below the tolerance; Z is ignored.
        /// </summary>
        static void Near(double x, double y, Point3d p, double tol = 1e-4)
        {
            Assert.True(Math.Abs(p.X - x) < tol && Math.Abs(p.Y - y) < tol, $"expected {x},{y}, got {p}");
        }

        [Theory]
        [InlineData("Yes", 1)]
        [InlineData("No", 2)]
        public void LTA_ArcAndLineSamples_BecomeOnePolylineOfArcsAndLines(string deleteOld, int left)
        {
            var samples = ArcThenLine();
            // After LTA: 0.8 is the deviation allowed, ALL selects everything, the empty line ends
            // selection, and the last answer decides whether the input is deleted, giving 1 or 2
            // polylines left.
            HostScript.Run(Pline(samples, false) + "LTA\n0.8\nALL\n\n" + deleteOld + "\n");

            var all = Entities().Cast<Polyline>().ToList();
            Assert.Equal(left, all.Count);
            // The input has straight segments only, so the one polyline with a nonzero bulge is
            // the fitted one.
            var pl = all.Single(p => Enumerable.Range(0, p.NumberOfVertices).Any(i => p.GetBulgeAt(i) != 0));
            // 30 samples must shrink to fewer than 15 vertices.
            Assert.True(pl.NumberOfVertices < 15);
            // Indices run to NumberOfVertices - 2, the segments of an open polyline; one of them
            // must be straight.
            Assert.Contains(Enumerable.Range(0, pl.NumberOfVertices - 1), i => pl.GetBulgeAt(i) == 0);
            Near(50, 0, pl.StartPoint);
            Near(-50, 50, pl.EndPoint);
            // Each sample lies within the 0.8 given to LTA.
            foreach (var s in samples)
                Assert.True(pl.GetClosestPointTo(new Point3d(s.X, s.Y, 0), false).DistanceTo(new Point3d(s.X, s.Y, 0)) <= 0.8);
        }

        [Fact]
        public void LTA_ClosedSquare_GivesOneClosedOutlineBesideTheOriginal()
        {
            HostScript.Run(Pline(P(0, 0, 30, 0, 30, 30, 0, 30), true) + "LTA\n0.5\nALL\n\nNo\n");

            var all = Entities().Cast<Polyline>().ToList();
            Assert.Equal(2, all.Count);
            // With No, the input stays first and the new outline comes second.
            var pl = all[1];
            Assert.True(pl.Closed);
            // The 30 by 30 square gives perimeter 120 and area 900.
            Assert.Equal(120, pl.GetDistanceAtParameter(pl.EndParam), 6);
            Assert.Equal(900, pl.Area, 6);
        }

        [Fact]
        public void LTA_LongLastSegmentAfterANearlyStraightTurn_IsDrawnOnce()
        {
            HostScript.Run(Pline(P(0, 0, 50, 0, 60, 1, 160, 3), false) + "LTA\n0.8\nALL\n\nNo\n");

            var all = Entities().Cast<Polyline>().ToList();
            Assert.Equal(2, all.Count);
            // Length 50 + sqrt(10² + 1²) + sqrt(100² + 2²) is the input's own length, so the long
            // last segment is not added twice.
            Assert.Equal(50 + Math.Sqrt(101) + Math.Sqrt(10004), all[1].Length, 6);
        }

        [Fact]
        public void FitC_ArcAndLineSamples_DrawsOneArcAndLinesEndToEnd()
        {
            // FitC prompts only for a start point, so the threshold 0.8 is stored under the LTARC
            // key before the run.
            lorlaVik.Regs.Set("MIVELIA\\LTARC\\", "DoLechMax", 0.8);
            HostScript.Run(Pline(ArcThenLine(), false) + "FitC\n50,0\n");

            var all = Entities();
            Assert.Single(all.OfType<Polyline>());
            var arc = Assert.Single(all.OfType<Arc>());
            // Precision 0: the radius need only round to 50.
            Assert.Equal(50, arc.Radius, 0);
            var lines = all.OfType<Line>().ToList();
            Assert.NotEmpty(lines);
            // The pieces run on from (50,0) to (-50,50) without gaps.
            var ends = all.OfType<Curve>().Where(c => !(c is Polyline)).SelectMany(c => new[] { c.StartPoint, c.EndPoint }).ToList();
            // Start (50,0) and end (-50,50) each occur once among the pieces' ends, and every
            // other end is shared by exactly two pieces, so arc and lines chain without gaps or
            // overlaps.
            Assert.Single(ends, p => p.DistanceTo(new Point3d(50, 0, 0)) < 1e-6);
            Assert.Single(ends, p => p.DistanceTo(new Point3d(-50, 50, 0)) < 1e-6);
            Assert.All(ends.Where(p => p.DistanceTo(new Point3d(50, 0, 0)) > 1e-6 && p.DistanceTo(new Point3d(-50, 50, 0)) > 1e-6),
                p => Assert.Equal(2, ends.Count(q => q.DistanceTo(p) < 1e-6)));
        }

        [Fact]
        public void FitCurve_DeviationThreshold_DecidesWhereTheArcEndsOrWhetherThereIsOne()
        {
            var pts = new Point3dCollection(ArcThenLine().Select(p => new Point3d(p.X, p.Y, 0)).ToArray());
            Arc Fit(double tol)
            {
                var arcs = new List<Arc>();
                var lns = new List<Line>();
                // Calls the fitting routine directly, with the points at Z = 0; it fills the lists
                // passed by ref.
                TraceBoundary.FitCurveExts.FitCurve(pts, ref arcs, ref lns, tol);
                // Null when no arc was fitted; more than one arc makes SingleOrDefault throw.
                return arcs.SingleOrDefault();
            }

            // 0.1: the arc is the quarter circle; (-5,50) lies 0.25 off its circle.
            var a = Fit(0.1);
            Near(0, 0, a.Center);
            Assert.Equal(50, a.Radius, 6);
            Assert.Contains(new[] { a.StartPoint, a.EndPoint }, p => p.DistanceTo(new Point3d(0, 50, 0)) < 1e-6);
            // 0.8: the arc takes in (-5,50) as well.
            Assert.Contains(new[] { Fit(0.8).StartPoint, Fit(0.8).EndPoint }, p => p.DistanceTo(new Point3d(-5, 50, 0)) < 1e-6);
            // 0.05: chords of 4.1 are longer than 50 times the threshold and stay lines.
            Assert.Null(Fit(0.05));
        }

        [Fact]
        public void CV2D_Polyline3d_BecomesAFlatPolylineAndTheOriginalIsErased()
        {
            // A Polyline3d cannot be drawn through the script, so an Idle handler adds one; the
            // flag keeps it to a single addition however often Idle fires.
            bool drawn = false;
            EventHandler draw = (s, e) =>
            {
                if (drawn) return;
                drawn = true;
                var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    // Vertices at Z 5, 7 and 9; flattened they form the triangle (0,0), (10,0),
                    // (10,10) of area 50.
                    var p3 = new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { new Point3d(0, 0, 5), new Point3d(10, 0, 7), new Point3d(10, 10, 9) }), false);
                    space.AppendEntity(p3);
                    tr.AddNewlyCreatedDBObject(p3, true);
                    tr.Commit();
                }
            };
            // Removed in finally so the handler does not add polylines in later tests.
            CoreApp.Idle += draw;
            try { HostScript.Run("CV2D\nALL\n\n"); }
            finally { CoreApp.Idle -= draw; }

            // Single entity left: the 3D original was erased.
            var pl = Assert.IsType<Polyline>(Assert.Single(Entities()));
            Assert.Equal(3, pl.NumberOfVertices);
            Assert.False(pl.Closed);
            Near(10, 10, pl.GetPoint3dAt(2));
            Assert.Equal(0, pl.Elevation);
            Assert.Equal(50, pl.Area, 6);
        }

        [Fact]
        public void GV_TwoOverlappingSquares_BecomeOneOutline()
        {
            // Squares of side 10 overlapping in a 5 by 5 corner: area 100 + 100 - 25 = 175; the
            // outline loses 5 + 5 of each perimeter, 80 - 20 = 60.
            HostScript.Run(Pline(P(0, 0, 10, 0, 10, 10, 0, 10), true) + Pline(P(5, 5, 15, 5, 15, 15, 5, 15), true) + "GV\nALL\n\n");

            var pl = Assert.IsType<Polyline>(Assert.Single(Entities()));
            Assert.True(pl.Closed);
            Assert.Equal(175, pl.Area, 6);
            Assert.Equal(60, pl.Length, 6);
        }

        [Fact]
        public void GV_SquareMeetingAnotherOnlyAcrossItsArcSide_BecomesOneOutlineAlongTheArc()
        {
            // Bulge 1 on the side from (10,0) to (10,10) makes a half circle about (10,5) of
            // radius 5 reaching x = 15; the rectangle x 12..20, y 2..8 touches the square only
            // across that arc.
            HostScript.Run("PLINE\n0,0\n10,0\nB\n1\n10,10\n0,10\nC\n" + Pline(P(12, 2, 20, 2, 20, 8, 12, 8), true) + "GV\nALL\n\n");

            var pl = Assert.IsType<Polyline>(Assert.Single(Entities()));
            // The arc point at 60°, about (12.5, 9.33), lies above the rectangle, so the outline
            // must follow the arc there.
            var onArc = new Point3d(10 + 5 * Math.Cos(Math.PI / 3), 5 + 5 * Math.Sin(Math.PI / 3), 0);
            Assert.True(pl.GetClosestPointTo(onArc, false).DistanceTo(onArc) < 0.1);
        }

        [Fact]
        public void GV_FourBarsRoundASquare_KeepTheHoleAsItsOwnPolyline()
        {
            // Two 30 by 10 and two 10 by 30 bars form a ring round the 10 by 10 hole; the result
            // is the outer 900 and the hole 100 as separate polylines.
            HostScript.Run(Pline(P(0, 0, 30, 0, 30, 10, 0, 10), true) + Pline(P(0, 0, 10, 0, 10, 30, 0, 30), true)
                + Pline(P(20, 0, 30, 0, 30, 30, 20, 30), true) + Pline(P(0, 20, 30, 20, 30, 30, 0, 30), true) + "GV\nALL\n\n");

            var areas = Entities().Cast<Polyline>().Select(p => Math.Round(p.Area, 6)).OrderBy(a => a);
            Assert.Equal(new[] { 100.0, 900.0 }, areas);
        }

        [Fact]
        public void FR_CrossingEdges_AreSplitAtTheCrossing()
        {
            // The two lines cross at (50,0) and become four pieces of 50, each ending at the
            // crossing.
            HostScript.Run(Pline(P(0, 0, 100, 0), false) + Pline(P(50, -50, 50, 50), false) + "FR\nALL\n\n");

            var parts = Entities().Cast<Polyline>().ToList();
            Assert.Equal(4, parts.Count);
            Assert.All(parts, p => Assert.Equal(50, p.Length, 6));
            Assert.All(parts, p => Assert.True(p.StartPoint.DistanceTo(new Point3d(50, 0, 0)) < 1e-6 || p.EndPoint.DistanceTo(new Point3d(50, 0, 0)) < 1e-6));
        }

        [Fact]
        public void FR_PiecesShorterThan30_AreDropped()
        {
            // The line at x = 90 splits the other into 90 and 10 and itself into 10 and 50; the
            // two pieces of 10 are below 30 and removed.
            string output = HostScript.Run(Pline(P(0, 0, 100, 0), false) + Pline(P(90, -10, 90, 50), false) + "FR\nALL\n\n");

            Assert.Contains("2 extra segment(s) removed", output);
            Assert.Equal(new[] { 50.0, 90.0 }, Entities().Cast<Polyline>().Select(p => Math.Round(p.Length, 6)).OrderBy(l => l));
        }

        [Fact]
        public void FR_ShortPieceBetweenCrossingsIsDropped_ShortPolylineCrossingNothingIsKept()
        {
            // The horizontal line splits into 50, 10 and 40, and each vertical into 50 and 50;
            // only the 10 between crossings goes, while the 20 long line at y = 100 crosses
            // nothing and stays.
            string output = HostScript.Run(Pline(P(0, 0, 100, 0), false) + Pline(P(50, -50, 50, 50), false) + Pline(P(60, -50, 60, 50), false)
                + Pline(P(0, 100, 20, 100), false) + "FR\nALL\n\n");

            Assert.Contains("1 extra segment(s) removed", output);
            Assert.Equal(new[] { 20.0, 40, 50, 50, 50, 50, 50 }, Entities().Cast<Polyline>().Select(p => Math.Round(p.Length, 6)).OrderBy(l => l));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(16)] // the outline starts inside a cap, which then runs across its first vertex
        public void CTL_OutlineWithSevenSegmentCaps_GivesTheCentreline(int firstVertex)
        {
            var outline = RoadOutline();
            // RoadOutline has 19 vertices; indices 13 to 18 are the left cap, so starting at 16
            // rotates the closed outline to begin inside it.
            HostScript.Run(Pline(outline.Skip(firstVertex).Concat(outline.Take(firstVertex)), true) + "CTL\nALL\n\n");

            var all = Entities().Cast<Polyline>().ToList();
            Assert.Equal(2, all.Count);
            var ctl = all.Single(p => !p.Closed);
            // The centreline is the open polyline in colour 1, at y = 5, 100 long from cap tip to
            // cap tip.
            Assert.Equal(1, ctl.ColorIndex);
            Assert.Equal(100, ctl.Length, 3);
            Assert.All(Enumerable.Range(0, ctl.NumberOfVertices), i => Assert.Equal(5, ctl.GetPoint3dAt(i).Y, 3));
        }

        [Fact]
        public void CTL_OpenPolylineAfterTheOutline_IsSkippedAndTheCentrelineIsKept()
        {
            // The open polyline drawn after the outline does not stop CTL.
            HostScript.Run(Pline(RoadOutline(), true) + Pline(P(0, 50, 10, 50), false) + "CTL\nALL\n\n");

            Assert.Equal(100, Assert.Single(Entities().Cast<Polyline>(), p => p.ColorIndex == 1).Length, 3);
        }

        [Fact]
        public void CTL2_TwoOpenPiecesEachWithACap_GiveTheCentrelineAcrossTheGap()
        {
            // The left piece runs from (40,10) round the cap at x = 0 to (40,0), the right from
            // (60,0) round the cap at x = 100 to (60,10), leaving a gap from x 40 to 60.
            HostScript.Run(Pline(P(40, 10, 0, 10).Concat(Cap(0, 5, 90)).Concat(P(0, 0, 40, 0)), false)
                + Pline(P(60, 0, 100, 0).Concat(Cap(100, 5, -90)).Concat(P(100, 10, 60, 10)), false) + "CTL2\nALL\n\n");

            var ctl = Entities().Cast<Polyline>().Single(p => p.ColorIndex == 1);
            Assert.Equal(100, ctl.Length, 3);
            Assert.Equal(0, Math.Min(ctl.StartPoint.X, ctl.EndPoint.X), 3);
            Assert.All(Enumerable.Range(0, ctl.NumberOfVertices), i => Assert.Equal(5, ctl.GetPoint3dAt(i).Y, 3));
        }

        [Fact]
        public void CTL2_TwoEdgesWithoutCaps_ReportTheCapsMissingAndDrawTheJoinedOutline()
        {
            // Two plain lines have no caps; the job reports it and still draws the joined 100 by
            // 10 outline, the third polyline with area 1000.
            string output = HostScript.Run(Pline(P(0, 0, 100, 0), false) + Pline(P(0, 10, 100, 10), false) + "CTL2\nALL\n\n");

            Assert.Contains("2 closed ends of 7 segments required", output);
            var all = Entities().Cast<Polyline>().ToList();
            Assert.Equal(3, all.Count);
            Assert.Equal(1000, all.Max(p => p.Area), 6);
        }
    }
}
