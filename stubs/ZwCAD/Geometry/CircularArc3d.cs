// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CircularArc3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class CircularArc3d : Curve3d
    {
        protected internal CircularArc3d() { }
        public CircularArc3d(Point3d center, Vector3d normal, double radius) { throw new NotImplementedException(); }
        public CircularArc3d(Point3d startPoint, Point3d pnt, Point3d endPoint) { throw new NotImplementedException(); }
        public double EndAngle => throw new NotImplementedException();
        public double Radius => throw new NotImplementedException();
        public double StartAngle => throw new NotImplementedException();
        public Point3d Center => throw new NotImplementedException();
    }
}
