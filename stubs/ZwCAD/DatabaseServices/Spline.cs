// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Spline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Spline : Curve
    {
        protected internal Spline() { }
        public Spline(int degree, bool rational, bool closed, bool periodic, Point3dCollection controlPoints, DoubleCollection knots, DoubleCollection weights, double controlPointTolerance, double knotTolerance) { throw new NotImplementedException(); }
        public Spline(Point3dCollection point, Vector3d startTangent, Vector3d endTangent, int order, double fitTolerance) { throw new NotImplementedException(); }
        public Curve ToPolyline() { throw new NotImplementedException(); }
        public Point3d GetFitPointAt(int index) { throw new NotImplementedException(); }
        public int NumFitPoints => throw new NotImplementedException();
    }
}
