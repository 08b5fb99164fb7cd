// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBPoint.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBPoint : Entity
    {
        protected internal DBPoint() { }
        public Point3d Position { get; set; }
    }
}
