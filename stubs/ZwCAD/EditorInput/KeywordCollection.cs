// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): KeywordCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class KeywordCollection : IEnumerable
    {
        protected internal KeywordCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public string GetDisplayString(bool showNoDefault) { throw new NotImplementedException(); }
        public void Add(string globalName, string localName, string displayName) { throw new NotImplementedException(); }
        public void Add(string globalName) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
        public string Default { get; set; }
    }
}
