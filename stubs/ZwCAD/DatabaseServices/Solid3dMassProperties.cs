// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Solid3dMassProperties.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Solid3dMassProperties
    {
        protected internal Solid3dMassProperties() { }
        public Point3d Centroid => throw new NotImplementedException();
    }
}
