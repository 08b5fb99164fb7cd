// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Leader.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Leader : Curve
    {
        internal override string DxfName => "LEADER";
        protected internal Leader() { }
    }
}
