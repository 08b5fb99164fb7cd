// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Face.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Face : Entity
    {
        internal override string DxfName => "3DFACE";
        protected internal Face() { }
    }
}
