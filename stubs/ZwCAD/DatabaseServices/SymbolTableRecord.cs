// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SymbolTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public abstract partial class SymbolTableRecord : DBObject
    {
        protected internal SymbolTableRecord() { }
        public string Name { get; set; }
    }
}
