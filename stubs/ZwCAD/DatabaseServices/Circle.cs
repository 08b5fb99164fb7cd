// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Circle.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A circle about its normal (+Z or -Z); parameter 0..2π is the angle in its plane.</summary>
    public partial class Circle : Curve
    {
        private Point3d c;
        private Vector3d n = new Vector3d(0, 0, 1);
        private double r;
        protected internal Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { c = center; n = normal; r = radius; }
        internal override string DxfName => "CIRCLE";
        public double Radius { get => r; set { Changing(); r = value; } }
        public Point3d Center { get => c; set { Changing(); c = value; } }
        public Vector3d Normal { get => n; set { Changing(); n = value; } }
        public override bool Closed { get => true; set => throw Cg.Err(ErrorStatus.NotApplicable); }
        internal override double PlaneZ => c.Z;
        internal override Vector3d PlaneNormal => n;

        /// <summary>
        /// A normal with any X or Y part makes Arc.World throw NotImplementedException here, so
        /// such a circle has no pieces or points, unlike ZwCAD, where a circle may lie in any
        /// plane.
        /// </summary>
        internal override List<Pc> Build()
            => new List<Pc> { Pc.Circ(c.X, c.Y, c.Z, r, Arc.World(n, 0), n.Z < 0 ? -Cg.TwoPi : Cg.TwoPi, 0, Cg.TwoPi) };
        public override void TransformBy(Matrix3d transform)
        {
            var p = Pcs[0].Xf(transform);
            Changing(); c = new Point3d(p.Cx, p.Cy, p.Az); r = p.R; n = new Vector3d(0, 0, 1);
        }
        public override Entity GetTransformedCopy(Matrix3d transform)
        {
            if (Cg.Similar(transform)) return base.GetTransformedCopy(transform);
            var e = Ellipse.Conjugate(c, Arc.World(n, 0), r, n.Z < 0, 0, Cg.TwoPi);
            e.SetPropertiesFrom(this); e.TransformBy(transform);
            return e;
        }
        public override void ReverseCurve() { Changing(); n = new Vector3d(-n.X, -n.Y, -n.Z); }
        internal override Curve SubCurve(double t0, double t1) => new Arc(c, n, r, t0, t1);
        internal override DBObjectCollection Offset(double d)
            => r + d > 0 ? new DBObjectCollection { new Circle(c, n, r + d) } : new DBObjectCollection();
        internal override Curve3d ToGe() => new CircularArc3d(c, n, r);
    }
}
