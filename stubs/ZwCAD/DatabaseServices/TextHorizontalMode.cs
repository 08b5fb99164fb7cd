// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TextHorizontalMode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2 }
}
