// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Curve.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Curve : Entity
    {
        protected internal Curve() { }
        public Curve3d GetGeCurve() { throw new NotImplementedException(); }
        public DBObjectCollection GetOffsetCurves(double offsetDist) { throw new NotImplementedException(); }
        public DBObjectCollection GetSplitCurves(DoubleCollection value) { throw new NotImplementedException(); }
        public DBObjectCollection GetSplitCurves(Point3dCollection points) { throw new NotImplementedException(); }
        public double GetDistanceAtParameter(double value) { throw new NotImplementedException(); }
        public double GetDistAtPoint(Point3d point) { throw new NotImplementedException(); }
        public double GetParameterAtDistance(double dist) { throw new NotImplementedException(); }
        public double GetParameterAtPoint(Point3d point) { throw new NotImplementedException(); }
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) { throw new NotImplementedException(); }
        public Point3d GetPointAtDist(double value) { throw new NotImplementedException(); }
        public Point3d GetPointAtParameter(double value) { throw new NotImplementedException(); }
        public Vector3d GetFirstDerivative(Point3d point) { throw new NotImplementedException(); }
        public virtual void ReverseCurve() { throw new NotImplementedException(); }
        public void Extend(bool extendStart, Point3d toPoint) { throw new NotImplementedException(); }
        public Point3d EndPoint { get; set; }
        public Point3d StartPoint { get; set; }
        public virtual bool Closed { get; set; }
        public virtual double Area => throw new NotImplementedException();
        public virtual double EndParam => throw new NotImplementedException();
        public virtual double StartParam => throw new NotImplementedException();
        public static Curve CreateFromGeCurve(Curve3d geCurve) { throw new NotImplementedException(); }
    }
}
