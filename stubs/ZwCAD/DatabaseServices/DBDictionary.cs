// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBDictionary.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>Entries by key (case-insensitive) in the order set; entries whose object is erased are left out.</summary>
    public partial class DBDictionary : DBObject, IEnumerable
    {
        private List<DBDictionaryEntry> entries = new List<DBDictionaryEntry>();
        public DBDictionary() { }
        internal override string DxfName => "DICTIONARY";
        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
        public IEnumerator GetEnumerator() { return entries.Where(e => !e.Value.IsErased).ToList().GetEnumerator(); }
        public ObjectId this[string key] { get => GetAt(key); }
        public bool Contains(string searchKey) { int i = IndexOf(searchKey); return i >= 0 && !entries[i].Value.IsErased; }
        public ObjectId GetAt(string entryName)
        {
            if (!Contains(entryName)) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            return entries[IndexOf(entryName)].Value;
        }
        /// <summary>Adds newValue to the drawing, owned by this dictionary, when it is not yet in it; an object already under the key is erased.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            Database.Touch(this);
            var id = newValue.db == null ? db.Add(newValue, ObjectId) : newValue.ObjectId;
            int i = IndexOf(searchKey);
            if (i >= 0 && entries[i].Value != id && !entries[i].Value.IsErased) entries[i].Value.Target.Erase();
            var entry = new DBDictionaryEntry(searchKey, id);
            if (i >= 0) entries[i] = entry; else entries.Add(entry);
            return id;
        }
        public void Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            Database.Touch(this);
            entries.RemoveAt(i);
        }
        public override object Clone() { var c = (DBDictionary)base.Clone(); c.entries = new List<DBDictionaryEntry>(entries); return c; }
    }
}
