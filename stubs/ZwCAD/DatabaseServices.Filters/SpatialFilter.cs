// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices.Filters): SpatialFilter.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices.Filters
{
    public partial class SpatialFilter : DBObject
    {
        public SpatialFilter() { }
        public Matrix3d ClipSpaceToWorldCoordinateSystemTransform => throw new NotImplementedException();
        public Matrix3d OriginalInverseBlockTransform => throw new NotImplementedException();
        public SpatialFilterDefinition Definition { get; set; }
    }
}
