// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Xline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Xline : Curve
    {
        internal override string DxfName => "XLINE";
        protected internal Xline() { }
        public Point3d BasePoint { get; set; }
    }
}
