// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBDictionaryEntry.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        private readonly string key;
        private readonly ObjectId value;
        internal DBDictionaryEntry(string key, ObjectId value) { this.key = key; this.value = value; }
        public ObjectId Value => value;
        public string Key => key;
    }
}
