// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): TransientDrawingMode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectTopmost, Highlight }
}
