// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SymbolTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>Records by name (case-insensitive); erased records are left out.</summary>
    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        private List<ObjectId> records = new List<ObjectId>();
        protected internal SymbolTable() { }
        internal override string DxfName => "TABLE";
        private IEnumerable<ObjectId> Live => records.Where(id => !id.IsErased);
        private ObjectId Find(string key) =>
            Live.FirstOrDefault(id => string.Equals(((SymbolTableRecord)id.Target).Name, key, StringComparison.OrdinalIgnoreCase));
        public SymbolTableEnumerator GetEnumerator() { return new SymbolTableEnumerator(Live); }
        public ObjectId this[string key]
        {
            get { var id = Find(key); if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound); return id; }
        }
        public bool Has(string key) { return !Find(key).IsNull; }
        public ObjectId Add(SymbolTableRecord value)
        {
            if (db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (value.db != null) throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName);
            Database.Touch(this);
            var id = db.Add(value, ObjectId);
            records.Add(id);
            return id;
        }
        public override object Clone() { var c = (SymbolTable)base.Clone(); c.records = new List<ObjectId>(records); return c; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
