// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CircularArc3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// Center + Radius·(cos a·ReferenceVector + sin a·(Normal × ReferenceVector)) for a from
    /// StartAngle to EndAngle: counter-clockwise about Normal.
    /// </summary>
    public partial class CircularArc3d : Curve3d
    {
        protected internal CircularArc3d() { }
        /// <summary>The full circle; its reference vector follows the arbitrary-axis rule.</summary>
        public CircularArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0, Geo.TwoPi) { }
        /// <summary>
        /// The arc from startPoint through pnt to endPoint. Normal = (pnt − start) × (end − start),
        /// so the arc runs counter-clockwise about it (−Z for clockwise points in plan);
        /// ReferenceVector points at the start, StartAngle is 0 and EndAngle the sweep. Collinear
        /// points give a degenerate arc: infinite radius, zero sweep.
        /// </summary>
        public CircularArc3d(Point3d startPoint, Point3d pnt, Point3d endPoint)
        {
            Vector3d u = startPoint.GetVectorTo(pnt), v = startPoint.GetVectorTo(endPoint), w = u.CrossProduct(v);
            double w2 = w.DotProduct(w);
            if (w2 <= 1e-24 * u.DotProduct(u) * v.DotProduct(v) || w2 == 0)
            {
                Center = startPoint.MidPointTo(endPoint); Radius = double.PositiveInfinity;
                Normal = Vector3d.ZAxis; ReferenceVector = Vector3d.XAxis;
                return;
            }
            var rel = (w.CrossProduct(u) * v.DotProduct(v) + v.CrossProduct(w) * u.DotProduct(u)) / (2 * w2);
            Center = startPoint + rel; Radius = rel.Length; Normal = w.GetNormal();
            ReferenceVector = (-rel).GetNormal();
            EndAngle = AngleOf(endPoint);
        }
        /// <summary>Center, normal, reference vector (made perpendicular to the normal), radius and angles.</summary>
        internal CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); Radius = radius;
            ReferenceVector = referenceVector.Subtract(Normal * referenceVector.DotProduct(Normal)).GetNormal();
            StartAngle = startAngle; EndAngle = endAngle;
        }
        /// <summary>
        /// The arc of a polyline segment from start to end with this bulge (tan of a quarter of the
        /// included angle; positive = counter-clockwise about normal). The result runs from start to
        /// end: its normal is −normal for a negative bulge.
        /// </summary>
        internal static CircularArc3d FromBulge(Point3d start, Point3d end, double bulge, Vector3d normal)
        {
            if (bulge == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            var chord = start.GetVectorTo(end); double c = chord.Length, b = Math.Abs(bulge);
            var n = bulge < 0 ? -normal.GetNormal() : normal.GetNormal();
            var center = start.MidPointTo(end) + n.CrossProduct(chord).GetNormal() * (c / 2 * (1 - b * b) / (2 * b));
            return new CircularArc3d(center, n, center.GetVectorTo(start), center.DistanceTo(start), 0, 4 * Math.Atan(b));
        }
        public double EndAngle { get; private set; }
        public double Radius { get; private set; }
        public double StartAngle { get; private set; }
        public Point3d Center { get; private set; }
        internal Vector3d Normal { get; private set; }
        internal Vector3d ReferenceVector { get; private set; }

        /// <summary>Angle of the point about Normal from ReferenceVector, in [0, 2π).</summary>
        internal double AngleOf(Point3d point)
        {
            var d = Center.GetVectorTo(point);
            return Geo.Norm2Pi(Math.Atan2(d.DotProduct(Normal.CrossProduct(ReferenceVector)), d.DotProduct(ReferenceVector)));
        }
        internal override double StartParameter => StartAngle;
        internal override double EndParameter => EndAngle;
        internal override Point3d EvaluatePoint(double parameter) =>
            Center + ReferenceVector * (Radius * Math.Cos(parameter)) + Normal.CrossProduct(ReferenceVector) * (Radius * Math.Sin(parameter));
        internal override double GetParameterOf(Point3d point)
        {
            double a = StartAngle + Geo.Norm2Pi(AngleOf(point) - StartAngle);
            if (a <= EndAngle) return a;
            return point.DistanceTo(StartPoint) <= point.DistanceTo(EndPoint) ? StartAngle : EndAngle;
        }
        internal override double GetLength(double fromParameter, double toParameter) => Radius * Math.Abs(toParameter - fromParameter);
        internal bool OnSweep(double angle, double tol) => Geo.InSweep(angle, StartAngle, EndAngle, tol / Radius);
        internal Point3d[] IntersectWith(LinearEntity3d line) => IntersectWith(line, Tolerance.Global);
        internal Point3d[] IntersectWith(LinearEntity3d line, Tolerance tolerance)
        {
            double tol = tolerance.EqualPoint, st = tol / Math.Max(line.Vector.Length, 1e-300);
            return Geo.OrNull(Geo.ConicLine(Center, ReferenceVector, Normal.CrossProduct(ReferenceVector), Radius, Radius, line.PointOnLine, line.Vector, tol)
                .Where(h => (!line.IsBounded || (h.s >= -st && h.s <= 1 + st)) && OnSweep(h.t, tol))
                .Select(h => line.EvaluatePoint(h.s)).ToList());
        }
        internal Point3d[] IntersectWith(CircularArc3d arc) => IntersectWith(arc, Tolerance.Global);
        internal Point3d[] IntersectWith(CircularArc3d arc, Tolerance tolerance)
        {
            double tol = tolerance.EqualPoint;
            if (!Normal.IsParallelTo(arc.Normal, new Tolerance(1e-9, tol))) throw new NotImplementedException();
            if (Math.Abs(Center.GetVectorTo(arc.Center).DotProduct(Normal)) > tol) return null;
            return Geo.OrNull(Geo.CircleCircle(Center, Radius, arc.Center, arc.Radius, Normal, tol)
                .Where(p => OnSweep(AngleOf(p), tol) && arc.OnSweep(arc.AngleOf(p), tol)).ToList());
        }
        /// <summary>Uniform scalings, rotations, moves and mirrorings (a mirrored arc's normal flips).</summary>
        internal override Entity3d TransformBy(Matrix3d transform)
        {
            if (!transform.IsUniscaledOrtho()) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            var x = ReferenceVector.TransformBy(transform); var y = Normal.CrossProduct(ReferenceVector).TransformBy(transform);
            Center = Center.TransformBy(transform); Radius *= x.Length;
            ReferenceVector = x.GetNormal(); Normal = x.CrossProduct(y).GetNormal();
            return this;
        }
    }
}
