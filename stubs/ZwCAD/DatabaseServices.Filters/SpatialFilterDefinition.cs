// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices.Filters): SpatialFilterDefinition.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices.Filters
{
    public partial struct SpatialFilterDefinition
    {
        public SpatialFilterDefinition(Point2dCollection points, Vector3d normal, double elevation, double frontClip, double backClip, bool enabled) : this() { throw new NotImplementedException(); }
        public Point2dCollection GetPoints() { throw new NotImplementedException(); }
        public bool Enabled => throw new NotImplementedException();
        public double Elevation => throw new NotImplementedException();
    }
}
