// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Region.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Region : Entity
    {
        public Region() { }
        public RegionAreaProperties AreaProperties(ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis) { throw new NotImplementedException(); }
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion) { throw new NotImplementedException(); }
        public double Area => throw new NotImplementedException();
        public Vector3d Normal => throw new NotImplementedException();
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments) { throw new NotImplementedException(); }
    }
}
