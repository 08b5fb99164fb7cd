// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionSet.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectionSet : IEnumerable
    {
        private readonly List<SelectedObject> items = new List<SelectedObject>();
        protected internal SelectionSet() { }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public SelectedObject this[int index] { get => items[index]; }
        public ObjectId[] GetObjectIds() => items.Select(o => o.ObjectId).ToArray();
        public static SelectionSet FromObjectIds(ObjectId[] ids)
        {
            var s = new SelectionSet();
            s.items.AddRange(ids.Select(id => new SelectedObject { ObjectId = id }));
            return s;
        }
    }
}
