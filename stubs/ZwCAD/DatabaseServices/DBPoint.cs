// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBPoint.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBPoint : Entity
    {
        private Point3d p;
        protected internal DBPoint() { }
        internal override string DxfName => "POINT";
        internal override double PlaneZ => p.Z;
        public Point3d Position { get => p; set { Changing(); p = value; } }
        public override Extents3d? Bounds => new Extents3d(p, p);
        public override void TransformBy(Matrix3d transform) { Changing(); p = p.TransformBy(transform); }
    }
}
