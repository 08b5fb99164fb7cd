using System;
using System.Collections.Generic;
using System.Linq;
using MIVELIA.TraceBoundary;
using Xunit;

namespace Program.Tests
{
    /// <summary>The boundary engine through its own calls: faces, islands, gaps, extension, clipping.</summary>
    public class EngineTests
    {
        static Vec2 V(double x, double y) => new Vec2(x, y);

        /// <summary>Closed chain of straight segments through the given corners.</summary>
        static List<Seg> Ring(params Vec2[] p) =>
            p.Select((a, i) => new Seg(a, p[(i + 1) % p.Length])).ToList();

        static List<Seg> Square(double x0, double y0, double x1, double y1) =>
            Ring(V(x0, y0), V(x1, y0), V(x1, y1), V(x0, y1));

        /// <summary>Square 0..10 holding the square 3..6.</summary>
        static List<Seg> SquareInSquare() => Square(0, 0, 10, 10).Concat(Square(3, 3, 6, 6)).ToList();

        [Fact]
        public void TraceAll_SquareHoldingSquare_GivesFaceWithHoleAndOneOuterLoop()
        {
            var r = new TraceEngine(SquareInSquare()).TraceAll();

            Assert.Equal(2, r.Faces.Count);
            var big = r.Faces.Single(f => f.Area > 50);
            Assert.Equal(100, big.Area, 9);
            Assert.Single(big.Holes);
            Assert.Equal(91, big.NetArea, 9);
            Assert.Equal(9, r.Faces.Single(f => f.Area < 50).Area, 9);
            var outer = Assert.Single(r.Outers);
            Assert.Equal(100, outer.SignedArea, 9);
            Assert.Equal(4, outer.Points.Count);
        }

        [Fact]
        public void TraceAt_FindsIslandsOnlyWhenTheIslandsOptionIsOn()
        {
            var on = new TraceEngine(SquareInSquare(), new TraceSettings { Islands = IslandMode.AsBoundaries }).TraceAt(V(1, 1));
            Assert.True(on.Found);
            Assert.Equal(100, on.Outer.Area, 9);
            Assert.Single(on.Islands);
            Assert.Equal(91, on.NetArea, 9);

            var off = new TraceEngine(SquareInSquare(), new TraceSettings { Islands = IslandMode.AsHoles }).TraceAt(V(1, 1));
            Assert.True(off.Found);
            Assert.Empty(off.Islands);

            var inner = new TraceEngine(SquareInSquare()).TraceAt(V(4, 4));
            Assert.Equal(9, inner.Outer.Area, 9);
        }

        [Fact]
        public void TraceAt_OutsideEveryArea_FindsNothing()
        {
            var e = new TraceEngine(SquareInSquare());
            Assert.False(e.TraceAt(V(20, 20)).Found);
            // Inside the extents, but in the open part of an L of two lines.
            var open = new TraceEngine(new List<Seg> { new Seg(V(0, 0), V(10, 0)), new Seg(V(0, 0), V(0, 10)) });
            Assert.False(open.TraceAt(V(5, 5)).Found);
        }

        [Fact]
        public void TraceAll_FaceBoundedByBulgeArc_CountsTheArcSegment()
        {
            // Half disc of radius 1: the chord and an arc of bulge 1 back along it.
            var segs = new List<Seg> { new Seg(V(0, 0), V(2, 0)), new Seg(V(2, 0), V(0, 0), 1.0) };
            var face = Assert.Single(new TraceEngine(segs).TraceAll().Faces);

            Assert.Equal(Math.PI / 2, face.Area, 9);
            Assert.Equal(2 + Math.PI, face.Perimeter, 9);
            Assert.Equal(1.0, face.Bulges.Max(b => Math.Abs(b)), 9);
            Assert.Equal(1, face.Bounds.MaxY, 9);
        }

        [Fact]
        public void AnalyzeGaps_SideShortOfItsCorner_ReportsBothEndsAndAGapThatCloses()
        {
            // The left side stops 1 short of the corner at the origin.
            var segs = new List<Seg>
            {
                new Seg(V(0, 0), V(10, 0)), new Seg(V(10, 0), V(10, 10)),
                new Seg(V(10, 10), V(0, 10)), new Seg(V(0, 10), V(0, 1)),
            };
            var r = new TraceEngine(segs).AnalyzeGaps();

            Assert.Equal(2, r.Ends.Count);
            var a = r.Ends.Single(e => e.Point == V(0, 0));
            Assert.Equal(V(0, 1), a.Nearest);
            Assert.Equal(1, a.Distance, 9);
            Assert.Equal(1, r.Ends.Single(e => e.Point == V(0, 1)).Distance, 9);
            Assert.Equal(10, r.MedianLength, 9);
            Assert.True(r.Suggested >= 1 && r.Suggested < 2, r.ToString());
            Assert.Equal(2, r.ClosedBySuggested);
            Assert.Equal(V(0, 1), segs[3].B);   // segments left as they were

            Assert.Empty(new TraceEngine(segs).TraceAll().Faces);
            var closed = new TraceEngine(segs, new TraceSettings { GapTolerance = r.Suggested }).TraceAll();
            Assert.Single(closed.Faces);
        }

        [Fact]
        public void Extend_DanglingEndReachesTheSideBelow_AndSplitsTheSquare()
        {
            // A divider hangs from the top side and stops 0.5 above the bottom one.
            var segs = Square(0, 0, 10, 10);
            segs.Add(new Seg(V(5, 10), V(5, 0.5)));

            var ext = EdgeExtender.Extend(segs, 1.0, 1e-9, 1e-9, out int n);
            Assert.Equal(1, n);
            Assert.Equal(V(5, 0), ext[4].B);
            Assert.Equal(V(5, 0.5), segs[4].B);
            EdgeExtender.Extend(segs, 0.4, 1e-9, 1e-9, out n);
            Assert.Equal(0, n);   // out of reach

            Assert.Single(new TraceEngine(segs).TraceAll().Faces);
            var faces = new TraceEngine(segs, new TraceSettings { ExtendDistance = 1.0 }).TraceAll().Faces;
            Assert.Equal(2, faces.Count);
            Assert.All(faces, f => Assert.Equal(50, f.Area, 9));
        }

        [Fact]
        public void Clip_LineAndArcBySquare_KeepInsideOrOutside()
        {
            var sq = new List<Vec2> { V(0, 0), V(10, 0), V(10, 10), V(0, 10) };
            var line = new Seg(V(-5, 5), V(15, 5), 0, 7);
            // Half circle about (10,5), radius 2, across the right side of the square.
            var arc = new Seg(V(8, 5), V(12, 5), 1.0);

            var inside = new List<Seg>();
            new ClipRegion(sq, false).Clip(line, inside);
            var piece = Assert.Single(inside);
            Assert.Equal(V(0, 5), piece.A);
            Assert.Equal(V(10, 5), piece.B);
            Assert.Equal(7, piece.Source);

            var outside = new List<Seg>();
            new ClipRegion(sq, true).Clip(line, outside);
            Assert.Equal(2, outside.Count);
            Assert.Equal(10, outside.Sum(s => s.Length), 9);

            foreach (bool inverted in new[] { false, true })
            {
                var arcs = new List<Seg>();
                new ClipRegion(sq, inverted).Clip(arc, arcs);
                var q = Assert.Single(arcs);
                // A quarter of the circle on each side, its middle still on the circle.
                Assert.Equal(Math.Tan(Math.PI / 8), q.Bulge, 9);
                Assert.Equal(2, q.PointAt(0.5).DistanceTo(V(10, 5)), 9);
                Assert.Equal(inverted ? 12 : 8, q.PointAt(inverted ? 1 : 0).X, 9);
                Assert.Equal(10, q.PointAt(inverted ? 0 : 1).X, 9);
            }
            Assert.False(new ClipRegion(new List<Vec2> { V(0, 0), V(10, 0) }, false).IsValid);
        }
    }
}
