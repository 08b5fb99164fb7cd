// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectedObject.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectedObject
    {
        protected internal SelectedObject() { }
        public ObjectId ObjectId { get; internal set; }
    }
}
