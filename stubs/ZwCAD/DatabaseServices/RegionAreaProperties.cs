// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): RegionAreaProperties.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct RegionAreaProperties
    {
        public Point2d Centroid => throw new NotImplementedException();
    }
}
