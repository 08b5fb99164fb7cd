// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Wipeout.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Wipeout : Entity
    {
        internal override string DxfName => "WIPEOUT";
        public Wipeout() { }
        public void SetFrom(Point2dCollection points, Vector3d normal) { throw new NotImplementedException(); }
    }
}
