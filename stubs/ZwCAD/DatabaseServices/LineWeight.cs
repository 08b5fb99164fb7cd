// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LineWeight.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum LineWeight { ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0 }
}
