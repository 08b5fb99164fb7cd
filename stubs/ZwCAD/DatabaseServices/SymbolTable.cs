// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SymbolTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        protected internal SymbolTable() { }
        public SymbolTableEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId this[string key] { get => throw new NotImplementedException(); }
        public bool Has(string key) { throw new NotImplementedException(); }
        public ObjectId Add(SymbolTableRecord value) { throw new NotImplementedException(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
