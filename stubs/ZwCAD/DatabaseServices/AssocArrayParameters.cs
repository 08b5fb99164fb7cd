// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AssocArrayParameters.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AssocArrayParameters
    {
    }
}
