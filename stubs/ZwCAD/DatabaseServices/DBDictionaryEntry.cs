// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBDictionaryEntry.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        public ObjectId Value => throw new NotImplementedException();
        public string Key => throw new NotImplementedException();
    }
}
