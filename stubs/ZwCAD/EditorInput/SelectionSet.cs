// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionSet.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectionSet : IEnumerable
    {
        protected internal SelectionSet() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public SelectedObject this[int index] { get => throw new NotImplementedException(); }
        public ObjectId[] GetObjectIds() { throw new NotImplementedException(); }
        public static SelectionSet FromObjectIds(ObjectId[] ids) { throw new NotImplementedException(); }
    }
}
