// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): MLeader.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class MLeader : Entity
    {
        internal override string DxfName => "MULTILEADER";
        protected internal MLeader() { }
    }
}
