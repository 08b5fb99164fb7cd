// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Face.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Face : Entity
    {
        protected internal Face() { }
    }
}
