// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BlockTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A block definition or a space: its entities in append order, erased ones left out.</summary>
    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        private List<ObjectId> entities = new List<ObjectId>();
        public BlockTableRecord() { }
        internal override string DxfName => "BLOCK_RECORD";
        public BlockTableRecordEnumerator GetEnumerator() { return new BlockTableRecordEnumerator(entities.Where(id => !id.IsErased)); }
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.db != null) throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            if (db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            Database.Touch(this);
            var id = db.Add(entity, ObjectId);
            entities.Add(id);
            return id;
        }
        public Bitmap PreviewIcon { get; set; }
        public bool HasPreviewIcon => PreviewIcon != null;
        public bool IsAnonymous => Name != null && Name.StartsWith("*") && !IsLayout;
        public bool IsLayout => Name != null && (Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase));
        public Point3d Origin { get; set; }
        public override object Clone() { var c = (BlockTableRecord)base.Clone(); c.entities = new List<ObjectId>(entities); return c; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
