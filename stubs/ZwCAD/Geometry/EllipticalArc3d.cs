// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): EllipticalArc3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>Center + MajorAxis·MajorRadius·cos t + MinorAxis·MinorRadius·sin t, t from StartAngle to EndAngle.</summary>
    public partial class EllipticalArc3d : Curve3d
    {
        protected internal EllipticalArc3d() { }
        /// <summary>The full ellipse.</summary>
        public EllipticalArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius)
            : this(center, majorAxis, minorAxis, majorRadius, minorRadius, 0, Geo.TwoPi) { }
        internal EllipticalArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius, double startAngle, double endAngle)
        {
            Center = center; MajorAxis = majorAxis.GetNormal(); MinorAxis = minorAxis.GetNormal();
            MajorRadius = majorRadius; MinorRadius = minorRadius; StartAngle = startAngle; EndAngle = endAngle;
        }
        /// <summary>The points where the line (unbounded or segment) meets the ellipse, or null.</summary>
        public Point3d[] IntersectWith(LinearEntity3d line)
        {
            double tol = Tolerance.Global.EqualPoint, st = tol / Math.Max(line.Vector.Length, 1e-300);
            return Geo.OrNull(Geo.ConicLine(Center, MajorAxis, MinorAxis, MajorRadius, MinorRadius, line.PointOnLine, line.Vector, tol)
                .Where(h => (!line.IsBounded || (h.s >= -st && h.s <= 1 + st)) && Geo.InSweep(h.t, StartAngle, EndAngle, tol / Math.Min(MajorRadius, MinorRadius)))
                .Select(h => line.EvaluatePoint(h.s)).ToList());
        }
        /// <summary>
        /// Center, the axes, Normal, the radii and the angles are internal in this stub. In ZwCAD,
        /// as in AutoCAD, they are public properties of EllipticalArc3d.
        /// </summary>
        internal Point3d Center { get; }
        internal Vector3d MajorAxis { get; }
        internal Vector3d MinorAxis { get; }
        internal Vector3d Normal => MajorAxis.CrossProduct(MinorAxis).GetNormal();
        internal double MajorRadius { get; }
        internal double MinorRadius { get; }
        internal double StartAngle { get; }
        internal double EndAngle { get; }
        internal override double StartParameter => StartAngle;
        internal override double EndParameter => EndAngle;
        internal override Point3d EvaluatePoint(double parameter) =>
            Center + MajorAxis * (MajorRadius * Math.Cos(parameter)) + MinorAxis * (MinorRadius * Math.Sin(parameter));
    }
}
