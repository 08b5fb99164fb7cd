// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionFilter.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectionFilter
    {
        protected internal SelectionFilter() { }
        public SelectionFilter(TypedValue[] value) { throw new NotImplementedException(); }
    }
}
