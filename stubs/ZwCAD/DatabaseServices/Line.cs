// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Line.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A straight line; its parameter is the distance from the start point.</summary>
    public partial class Line : Curve
    {
        /// <summary>
        /// Holds two end points. The pieces for the shared Curve code are one straight piece whose
        /// parameter runs from 0 to the length, so every parameter is a distance from the start
        /// point.
        /// </summary>
        private Point3d s, e;
        protected internal Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { s = pointer1; e = pointer2; }
        internal override string DxfName => "LINE";
        public double Length => Cg.Dist(s, e);
        internal override double PlaneZ => s.Z;

        internal override List<Pc> Build() => new List<Pc> { Pc.Line(s, e, 0, Length) };
        internal override void SetStart(Point3d p) { Changing(); s = p; }
        internal override void SetEnd(Point3d p) { Changing(); e = p; }
        public override void TransformBy(Matrix3d transform) { Changing(); s = s.TransformBy(transform); e = e.TransformBy(transform); }
        public override void ReverseCurve() { Changing(); var t = s; s = e; e = t; }
        internal override Curve SubCurve(double t0, double t1) => new Line(GetPointAtParameter(t0), GetPointAtParameter(t1));
        internal override void ExtendTo(bool start, Point3d p) { if (start) SetStart(p); else SetEnd(p); }
        internal override Curve3d ToGe() => new LineSegment3d(s, e);

        /// <summary>Offset to the right of the direction (left for a negative distance).</summary>
        internal override DBObjectCollection Offset(double d)
        {
            double l = Math.Sqrt((e.X - s.X) * (e.X - s.X) + (e.Y - s.Y) * (e.Y - s.Y));
            if (l == 0) throw Cg.Err(ErrorStatus.DegenerateGeometry);
            double ox = d * (e.Y - s.Y) / l, oy = -d * (e.X - s.X) / l;
            return new DBObjectCollection { new Line(new Point3d(s.X + ox, s.Y + oy, s.Z), new Point3d(e.X + ox, e.Y + oy, e.Z)) };
        }

        /// <summary>A collinear line that touches or overlaps this one lengthens it.</summary>
        internal override bool TryJoin(Entity other)
        {
            if (!(other is Line o)) return false;
            var p = Pcs[0]; double tol = 1e3 * Cg.Tol(Pcs.Concat(o.Pcs)), l = Length;
            if (l == 0) return false;
            double Along(Point3d q) => ((q.X - s.X) * (e.X - s.X) + (q.Y - s.Y) * (e.Y - s.Y) + (q.Z - s.Z) * (e.Z - s.Z)) / l;
            bool On(Point3d q) { p.Closest(q, true, true, out double d); return d <= tol; }
            if (!On(o.s) || !On(o.e)) return false;
            double a = Along(o.s), b = Along(o.e);
            if (Math.Min(a, b) > l + tol || Math.Max(a, b) < -tol) return false;
            Changing();
            if (Math.Min(a, b) < 0) s = a < b ? o.s : o.e;
            if (Math.Max(a, b) > l) e = a > b ? o.s : o.e;
            return true;
        }
    }
}
