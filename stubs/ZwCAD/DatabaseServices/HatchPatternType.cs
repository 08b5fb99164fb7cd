// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HatchPatternType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum HatchPatternType { PreDefined = 1 }
}
