// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Database.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Database : RXObject
    {
        protected internal Database() { }
        public Database(bool buildDefaultDrawing, bool noDocument) { throw new NotImplementedException(); }
        public event ObjectErasedEventHandler ObjectErased;
        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public bool TryGetObjectId(Handle handle, out ObjectId id) { throw new NotImplementedException(); }
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier) { throw new NotImplementedException(); }
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase) { throw new NotImplementedException(); }
        public void CloseInput(bool closeFile) { throw new NotImplementedException(); }
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferTranslation) { throw new NotImplementedException(); }
        public void LoadLineTypeFile(string ltypeName, string filename) { throw new NotImplementedException(); }
        public void Purge(ObjectIdCollection ids) { throw new NotImplementedException(); }
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) { throw new NotImplementedException(); }
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password) { throw new NotImplementedException(); }
        public void SaveAs(string fileName, DwgVersion version) { throw new NotImplementedException(); }
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation) { throw new NotImplementedException(); }
        public Bitmap ThumbnailBitmap { get; set; }
        public ObjectId BlockTableId => throw new NotImplementedException();
        public ObjectId Clayer { get; set; }
        public ObjectId CurrentSpaceId => throw new NotImplementedException();
        public ObjectId Dimstyle { get; set; }
        public ObjectId DimStyleTableId => throw new NotImplementedException();
        public ObjectId GroupDictionaryId => throw new NotImplementedException();
        public ObjectId LayerTableId => throw new NotImplementedException();
        public ObjectId LayoutDictionaryId => throw new NotImplementedException();
        public ObjectId LinetypeTableId => throw new NotImplementedException();
        public ObjectId MLStyleDictionaryId => throw new NotImplementedException();
        public ObjectId NamedObjectsDictionaryId => throw new NotImplementedException();
        public ObjectId RegAppTableId => throw new NotImplementedException();
        public ObjectId Tablestyle { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId TextStyleTableId => throw new NotImplementedException();
        public TransactionManager TransactionManager => throw new NotImplementedException();
    }
}
