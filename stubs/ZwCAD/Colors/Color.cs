// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Colors): Color.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Colors
{
    public partial class Color
    {
        private short index;
        protected internal Color() { }
        /// <summary>The AutoCAD colour index: 0 ByBlock, 1..255, 256 ByLayer.</summary>
        public short ColorIndex => index;
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) { return new Color { index = colorIndex }; }
        public override string ToString() { return index == 256 ? "BYLAYER" : index == 0 ? "BYBLOCK" : index.ToString(); }
    }
}
