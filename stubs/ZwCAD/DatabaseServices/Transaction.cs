// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Transaction.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Transaction : RXObject
    {
        protected internal Transaction() { }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) { throw new NotImplementedException(); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { throw new NotImplementedException(); }
        public DBObject GetObject(ObjectId id, OpenMode mode) { throw new NotImplementedException(); }
        public void Abort() { throw new NotImplementedException(); }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { throw new NotImplementedException(); }
        public void Commit() { throw new NotImplementedException(); }
    }
}
