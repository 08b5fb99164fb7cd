// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Colors): ColorMethod.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Colors
{
    public enum ColorMethod { ByAci }
}
