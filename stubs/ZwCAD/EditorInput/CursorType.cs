// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): CursorType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum CursorType { Crosshair, RubberBand }
}
