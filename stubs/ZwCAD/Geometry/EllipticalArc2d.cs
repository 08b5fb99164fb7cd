// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): EllipticalArc2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>Center + MajorAxis·MajorRadius·cos t + MinorAxis·MinorRadius·sin t, t from StartAngle to EndAngle.</summary>
    public partial class EllipticalArc2d : Curve2d
    {
        protected internal EllipticalArc2d() { }
        /// <summary>minorAxis is the unit vector for t = π/2: the major axis turned +90° for a counter-clockwise arc.</summary>
        internal EllipticalArc2d(Point2d center, Vector2d majorAxis, Vector2d minorAxis, double majorRadius, double minorRadius, double startAngle, double endAngle)
        {
            Center = center; MajorAxis = majorAxis.GetNormal(); MinorAxis = minorAxis.GetNormal();
            MajorRadius = majorRadius; MinorRadius = minorRadius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public double EndAngle { get; private set; }
        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public double StartAngle { get; private set; }
        public Point2d Center { get; }
        public Vector2d MajorAxis { get; }
        internal Vector2d MinorAxis { get; private set; }
        internal bool IsClockWise => MajorAxis.CrossProduct(MinorAxis) < 0;

        internal override double StartParameter => StartAngle;
        internal override double EndParameter => EndAngle;
        internal override double Period => EndAngle - StartAngle >= Geo.TwoPi - 1e-12 ? Geo.TwoPi : 0;
        internal override Point2d EvaluatePoint(double parameter) =>
            Center + MajorAxis.MultiplyBy(MajorRadius * Math.Cos(parameter)) + MinorAxis.MultiplyBy(MinorRadius * Math.Sin(parameter));
        /// <summary>The minor axis flips and t becomes −t, so the old end comes first.</summary>
        internal override void ReverseParameter()
        {
            MinorAxis = MinorAxis.Negate();
            (StartAngle, EndAngle) = (-EndAngle, -StartAngle);
            if (StartAngle < 0) { StartAngle += Geo.TwoPi; EndAngle += Geo.TwoPi; }
        }
    }
}
