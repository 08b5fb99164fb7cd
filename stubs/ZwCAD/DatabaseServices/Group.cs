// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Group.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A named selection of entities, kept in the group dictionary.</summary>
    public partial class Group : DBObject
    {
        private List<ObjectId> ids = new List<ObjectId>();
        protected internal Group() { }
        public Group(string grpDesc, bool selectable) { }
        internal override string DxfName => "GROUP";
        public ObjectId[] GetAllEntityIds() { return ids.Where(id => !id.IsErased).ToArray(); }
        public void InsertAt(int index, ObjectId id) { Database.Touch(this); ids.Insert(index, id); }
        public void InsertAt(int index, ObjectIdCollection ids) { Database.Touch(this); this.ids.InsertRange(index, ids.Cast<ObjectId>()); }
        public override object Clone() { var c = (Group)base.Clone(); c.ids = new List<ObjectId>(ids); return c; }
    }
}
