// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BlockTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public BlockTableRecord() { }
        public BlockTableRecordEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId AppendEntity(Entity entity) { throw new NotImplementedException(); }
        public Bitmap PreviewIcon { get; set; }
        public bool HasPreviewIcon => throw new NotImplementedException();
        public bool IsAnonymous => throw new NotImplementedException();
        public bool IsLayout => throw new NotImplementedException();
        public Point3d Origin { get; set; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
