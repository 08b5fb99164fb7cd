// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Ray.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Ray : Curve
    {
        internal override string DxfName => "RAY";
        protected internal Ray() { }
        public Point3d BasePoint { get; set; }
    }
}
