// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SubentityId.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct SubentityId
    {
    }
}
