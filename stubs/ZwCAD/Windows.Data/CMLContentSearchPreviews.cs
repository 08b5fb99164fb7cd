// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows.Data): CMLContentSearchPreviews.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows.Data
{
    public partial class CMLContentSearchPreviews
    {
        protected internal CMLContentSearchPreviews() { }
        public static ImageSource GetBlockTRThumbnail(BlockTableRecord btr) { throw new NotImplementedException(); }
    }
}
