// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Group.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Group : DBObject
    {
        protected internal Group() { }
        public Group(string grpDesc, bool selectable) { throw new NotImplementedException(); }
        public ObjectId[] GetAllEntityIds() { throw new NotImplementedException(); }
        public void InsertAt(int index, ObjectId id) { throw new NotImplementedException(); }
        public void InsertAt(int index, ObjectIdCollection ids) { throw new NotImplementedException(); }
    }
}
