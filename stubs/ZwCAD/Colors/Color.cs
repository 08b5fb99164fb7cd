// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Colors): Color.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Colors
{
    public partial class Color
    {
        protected internal Color() { }
        public short ColorIndex => throw new NotImplementedException();
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) { throw new NotImplementedException(); }
    }
}
