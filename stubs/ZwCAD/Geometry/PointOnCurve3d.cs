// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): PointOnCurve3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class PointOnCurve3d : Entity3d
    {
        protected internal PointOnCurve3d() { }
        internal PointOnCurve3d(Curve3d curve, double parameter, Point3d point) { Curve = curve; Parameter = parameter; Point = point; }
        public Point3d Point { get; private set; }
        internal double Parameter { get; }
        internal Curve3d Curve { get; }
        internal override Entity3d TransformBy(Matrix3d transform) { Point = Point.TransformBy(transform); return this; }
    }
}
