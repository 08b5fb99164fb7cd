// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CircularArc2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// Center + Radius·(ReferenceVector turned by a) for a from StartAngle to EndAngle; angles turn
    /// counter-clockwise, or clockwise when IsClockWise.
    /// </summary>
    public partial class CircularArc2d : Curve2d
    {
        protected internal CircularArc2d() { }
        internal CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
            ReferenceVector = referenceVector.GetNormal(); IsClockWise = isClockWise;
        }
        /// <summary>The arc of a polyline segment from start to end with this bulge (negative = clockwise).</summary>
        internal static CircularArc2d FromBulge(Point2d start, Point2d end, double bulge)
        {
            var a = CircularArc3d.FromBulge(start.Convert3d(), end.Convert3d(), bulge, Vector3d.ZAxis);
            var c = a.Center.Convert2d();
            return new CircularArc2d(c, a.Radius, 0, a.EndAngle, start - c, bulge < 0);
        }
        public bool IsClockWise { get; private set; }
        public double EndAngle { get; private set; }
        public double Radius { get; }
        public double StartAngle { get; private set; }
        public Point2d Center { get; }
        public Vector2d ReferenceVector { get; private set; }

        internal override double StartParameter => StartAngle;
        internal override double EndParameter => EndAngle;
        internal override double Period => EndAngle - StartAngle >= Geo.TwoPi - 1e-12 ? Geo.TwoPi : 0;
        internal override Point2d EvaluatePoint(double parameter) => Center + ReferenceVector.RotateBy(IsClockWise ? -parameter : parameter).MultiplyBy(Radius);
        /// <summary>Starts at the old end: the reference vector turns there, angles run 0..sweep, the sense flips.</summary>
        internal override void ReverseParameter()
        {
            ReferenceVector = ReferenceVector.RotateBy(IsClockWise ? -EndAngle : EndAngle);
            EndAngle -= StartAngle; StartAngle = 0; IsClockWise = !IsClockWise;
        }
    }
}
