// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Vertex2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A vertex of a Polyline2d: position and the bulge of the segment it starts.</summary>
    public partial class Vertex2d : Vertex
    {
        private Point3d p;
        private double bulge, sw, ew;
        protected internal Vertex2d() { }
        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth, double tangent)
        { p = position; this.bulge = bulge; sw = startWidth; ew = endWidth; }
        internal override string DxfName => "VERTEX";
        public double Bulge { get => bulge; set { Changing(); bulge = value; } }
        public Point3d Position { get => p; set { Changing(); p = value; } }
        public override Extents3d? Bounds => new Extents3d(p, p);
        public override void TransformBy(Matrix3d transform) { Changing(); p = p.TransformBy(transform); }
    }
}
