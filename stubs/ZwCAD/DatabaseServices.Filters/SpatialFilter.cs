// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices.Filters): SpatialFilter.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices.Filters
{
    /// <summary>
    /// The xclip of a block reference, kept under ACAD_FILTER/SPATIAL in the reference's extension
    /// dictionary. Its boundary is given in the block's own coordinates, so the inverse block
    /// transform it keeps is the identity.
    /// </summary>
    public partial class SpatialFilter : DBObject
    {
        public SpatialFilter() { }
        internal override string DxfName => "SPATIAL_FILTER";
        /// <summary>From the boundary's plane (normal through the origin) to block coordinates.</summary>
        public Matrix3d ClipSpaceToWorldCoordinateSystemTransform => Matrix3d.PlaneToWorld(new Plane(Point3d.Origin, Definition.normal));
        public Matrix3d OriginalInverseBlockTransform => Matrix3d.Identity;
        public SpatialFilterDefinition Definition { get; set; }
    }
}
