// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Arc.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A circular arc running counter-clockwise about its normal from StartAngle to EndAngle
    /// (angles in the normal's plane, normal +Z or -Z); its parameter is the angle.
    /// </summary>
    public partial class Arc : Curve
    {
        private Point3d c;
        private Vector3d n = new Vector3d(0, 0, 1);
        private double r, sa, ea;
        protected internal Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, new Vector3d(0, 0, 1), radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        { c = center; n = normal; r = radius; sa = Cg.Norm(startAngle); ea = Cg.Norm(endAngle); }
        internal override string DxfName => "ARC";
        /// <summary>The angle swept, a full turn when start and end angles are equal.</summary>
        internal double Sweep { get { double s = Cg.Norm(ea - sa); return s == 0 ? Cg.TwoPi : s; } }
        public double EndAngle { get => ea; set { Changing(); ea = Cg.Norm(value); } }
        public double Length => r * Sweep;
        public double Radius { get => r; set { Changing(); r = value; } }
        public double StartAngle { get => sa; set { Changing(); sa = Cg.Norm(value); } }
        public Point3d Center { get => c; set { Changing(); c = value; } }
        public Vector3d Normal { get => n; set { Changing(); n = value; } }
        internal override double PlaneZ => c.Z;
        internal override Vector3d PlaneNormal => n;

        /// <summary>World angle of an angle in the arc's plane, and the turning sense seen from +Z.</summary>
        internal static double World(Vector3d n, double a) { Flat(n); return n.Z < 0 ? Math.PI - a : a; }
        internal static void Flat(Vector3d n) { if (Math.Abs(n.X) > 1e-9 || Math.Abs(n.Y) > 1e-9) throw new NotImplementedException(); }

        internal override List<Pc> Build()
            => new List<Pc> { Pc.Circ(c.X, c.Y, c.Z, r, World(n, sa), n.Z < 0 ? -Sweep : Sweep, sa, sa + Sweep) };

        /// <summary>The arc through three points, counter-clockwise about +Z.</summary>
        internal static Arc Through(Point3d a, Point3d m, Point3d b)
        {
            double ax = a.X, ay = a.Y, bx = m.X, by = m.Y, cx = b.X, cy = b.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (Math.Abs(d) < 1e-300) throw Cg.Err(ErrorStatus.DegenerateGeometry);
            double ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
            double uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
            double r = Math.Sqrt(Cg.D2(ax, ay, ux, uy)), a0 = Math.Atan2(ay - uy, ax - ux), a1 = Math.Atan2(cy - uy, cx - ux);
            bool ccw = (bx - ax) * (cy - by) - (by - ay) * (cx - bx) > 0;
            return new Arc(new Point3d(ux, uy, a.Z), r, ccw ? a0 : a1, ccw ? a1 : a0);
        }

        /// <summary>Arc fields from a transformed circular piece (normal back to +Z).</summary>
        private void From(Pc p)
        {
            c = new Point3d(p.Cx, p.Cy, p.Az); r = p.R; n = new Vector3d(0, 0, 1);
            if (p.Sw > 0) { sa = Cg.Norm(p.A0); ea = Cg.Norm(p.A0 + p.Sw); } else { sa = Cg.Norm(p.A0 + p.Sw); ea = Cg.Norm(p.A0); }
        }
        public override void TransformBy(Matrix3d transform) { var p = Pcs[0].Xf(transform); Changing(); From(p); }
        public override Entity GetTransformedCopy(Matrix3d transform)
        {
            if (Cg.Similar(transform)) return base.GetTransformedCopy(transform);
            var e = Ellipse.Conjugate(c, World(n, 0), r, n.Z < 0, sa, sa + Sweep);
            e.SetPropertiesFrom(this); e.TransformBy(transform);
            return e;
        }
        public override void ReverseCurve() { Changing(); n = new Vector3d(-n.X, -n.Y, -n.Z); double s0 = sa; sa = Cg.Norm(Math.PI - ea); ea = Cg.Norm(Math.PI - s0); }
        internal override Curve SubCurve(double t0, double t1) => new Arc(c, n, r, t0, t1);
        internal override DBObjectCollection Offset(double d)
            => r + d > 0 ? new DBObjectCollection { new Arc(c, n, r + d, sa, ea) } : new DBObjectCollection();
        internal override void ExtendTo(bool start, Point3d p)
        {
            double a = World(n, Math.Atan2(p.Y - c.Y, p.X - c.X));
            Changing();
            if (start) sa = Cg.Norm(a); else ea = Cg.Norm(a);
        }
        internal override Curve3d ToGe() => new CircularArc3d(StartPoint, GetPointAtParameter(sa + Sweep / 2), EndPoint);

        /// <summary>An arc of the same circle that meets this one's end or start lengthens it.</summary>
        internal override bool TryJoin(Entity other)
        {
            if (!(other is Arc o)) return false;
            double tol = 1e3 * Cg.Tol(Pcs.Concat(o.Pcs));
            if (!Cg.Same(c, o.c, tol) || Math.Abs(r - o.r) > tol || n.Z * o.n.Z <= 0) return false;
            double ae = tol / Math.Max(r, 1e-300);
            bool Meet(double x, double y) => Math.Min(Cg.Norm(x - y), Cg.TwoPi - Cg.Norm(x - y)) <= ae;
            if (Meet(o.sa, ea)) { Changing(); ea = o.ea; return true; }
            if (Meet(o.ea, sa)) { Changing(); sa = o.sa; return true; }
            return false;
        }
    }
}
