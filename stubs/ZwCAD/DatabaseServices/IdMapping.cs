// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): IdMapping.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class IdMapping : IEnumerable
    {
        public IdMapping() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public IdPair this[ObjectId key] { get => throw new NotImplementedException(); }
        public bool Contains(ObjectId key) { throw new NotImplementedException(); }
    }
}
