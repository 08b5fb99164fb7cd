// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): RegionAreaProperties.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct RegionAreaProperties
    {
        private readonly Point2d centroid;
        internal RegionAreaProperties(Point2d centroid) { this.centroid = centroid; }
        public Point2d Centroid => centroid;
    }
}
