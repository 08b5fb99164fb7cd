// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TextVerticalMode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum TextVerticalMode { TextVerticalMid = 2 }
}
