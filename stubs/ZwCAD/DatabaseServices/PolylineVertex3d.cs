// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): PolylineVertex3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A vertex of a Polyline3d.</summary>
    public partial class PolylineVertex3d : Vertex
    {
        private Point3d p;
        protected internal PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { p = position; }
        internal override string DxfName => "VERTEX";
        public Point3d Position { get => p; set { Changing(); p = value; } }
        public override Extents3d? Bounds => new Extents3d(p, p);
        public override void TransformBy(Matrix3d transform) { Changing(); p = p.TransformBy(transform); }
    }
}
