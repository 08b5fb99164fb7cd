// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LineWeight.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum LineWeight { ByBlock, ByLayer, ByLineWeightDefault, LineWeight000 }
}
