// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Database.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>An in-memory drawing: its objects by handle, handed out in increasing order.</summary>
    public partial class Database : RXObject
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;
        private ObjectId blockTable, layerTable, linetypeTable, textStyleTable, dimStyleTable, regAppTable,
            namedObjects, groups, layouts, mlineStyles;
        private readonly TransactionManager transactionManager;
        /// <summary>The space new entities go to; model space in a new drawing.</summary>
        internal ObjectId currentSpace;

        protected internal Database() { transactionManager = new TransactionManager(this); }
        /// <summary>
        /// With buildDefaultDrawing: model and paper space, layer 0, the ByBlock/ByLayer/Continuous
        /// linetypes, text and dimension style Standard, application ACAD, and the named-objects
        /// dictionary with ACAD_GROUP, ACAD_LAYOUT (Model, Layout1) and ACAD_MLINESTYLE.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument) : this()
        {
            if (!buildDefaultDrawing) return;
            var bt = new BlockTable(); blockTable = Add(bt, ObjectId.Null);
            currentSpace = bt.Add(new BlockTableRecord { Name = "*Model_Space" });
            bt.Add(new BlockTableRecord { Name = "*Paper_Space" });
            var lt = new LinetypeTable(); linetypeTable = Add(lt, ObjectId.Null);
            lt.Add(new LinetypeTableRecord { Name = "ByBlock" });
            lt.Add(new LinetypeTableRecord { Name = "ByLayer" });
            lt.Add(new LinetypeTableRecord { Name = "Continuous" });
            var la = new LayerTable(); layerTable = Add(la, ObjectId.Null);
            Clayer = la.Add(new LayerTableRecord { Name = "0" });
            var ts = new TextStyleTable(); textStyleTable = Add(ts, ObjectId.Null);
            Textstyle = ts.Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
            var ds = new DimStyleTable(); dimStyleTable = Add(ds, ObjectId.Null);
            Dimstyle = ds.Add(new DimStyleTableRecord { Name = "Standard" });
            var ra = new RegAppTable(); regAppTable = Add(ra, ObjectId.Null);
            ra.Add(new RegAppTableRecord { Name = "ACAD" });
            var nod = new DBDictionary(); namedObjects = Add(nod, ObjectId.Null);
            groups = nod.SetAt("ACAD_GROUP", new DBDictionary());
            var lay = new DBDictionary(); layouts = nod.SetAt("ACAD_LAYOUT", lay);
            lay.SetAt("Model", new Layout { LayoutName = "Model", TabOrder = 0 });
            lay.SetAt("Layout1", new Layout { LayoutName = "Layout1", TabOrder = 1 });
            mlineStyles = nod.SetAt("ACAD_MLINESTYLE", new DBDictionary());
        }

        public event ObjectErasedEventHandler ObjectErased;
        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;

        /// <summary>
        /// Puts an object into this drawing under the next handle, owned by owner, records the
        /// append in the current transaction and raises ObjectAppended. Owners call it after
        /// Touch(owner), so that an undo restores their contents.
        /// </summary>
        internal ObjectId Add(DBObject o, ObjectId owner)
        {
            if (o.db != null) throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            o.db = this; o.handle = nextHandle++; o.ownerId = owner;
            objects.Add(o.handle, o);
            transactionManager.Current?.RecordAppend(o);
            o.OnAddedToDatabase();
            ObjectAppended?.Invoke(this, new ObjectEventArgs(o));
            return o.ObjectId;
        }
        /// <summary>Takes an object out of the drawing again (an undone append); it becomes a detached object.</summary>
        internal void Remove(DBObject o)
        {
            if (o.db != this) return;
            RaiseErased();
            objects.Remove(o.handle);
            o.db = null; o.handle = 0; o.ownerId = ObjectId.Null;
        }
        internal DBObject Lookup(long handle) { DBObject o; return objects.TryGetValue(handle, out o) ? o : null; }
        /// <summary>Records that an object is about to change, so the current transaction can undo it.</summary>
        internal static void Touch(DBObject o) { o.db?.transactionManager.Current?.Snapshot(o); }
        internal void RaiseErased() { ObjectErased?.Invoke(this, new ObjectErasedEventArgs()); }
        internal void RaiseModified(DBObject o) { ObjectModified?.Invoke(this, new ObjectEventArgs(o)); }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.ContainsKey(handle.Value) ? new ObjectId(this, handle.Value) : ObjectId.Null;
            return !id.IsNull;
        }
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            ObjectId id;
            if (!TryGetObjectId(objHandle, out id)) throw new Runtime.Exception(ErrorStatus.UnknownHandle);
            return id;
        }
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase) { throw new NotImplementedException(); }
        public void CloseInput(bool closeFile) { }
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferTranslation) { throw new NotImplementedException(); }
        public void LoadLineTypeFile(string ltypeName, string filename) { throw new NotImplementedException(); }
        public void Purge(ObjectIdCollection ids) { throw new NotImplementedException(); }
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) { throw new NotImplementedException(); }
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password) { throw new NotImplementedException(); }
        public void SaveAs(string fileName, DwgVersion version) { throw new NotImplementedException(); }
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation) { throw new NotImplementedException(); }
        public Bitmap ThumbnailBitmap { get; set; }
        public ObjectId BlockTableId => blockTable;
        public ObjectId Clayer { get; set; }
        public ObjectId CurrentSpaceId => currentSpace;
        public ObjectId Dimstyle { get; set; }
        public ObjectId DimStyleTableId => dimStyleTable;
        public ObjectId GroupDictionaryId => groups;
        public ObjectId LayerTableId => layerTable;
        public ObjectId LayoutDictionaryId => layouts;
        public ObjectId LinetypeTableId => linetypeTable;
        public ObjectId MLStyleDictionaryId => mlineStyles;
        public ObjectId NamedObjectsDictionaryId => namedObjects;
        public ObjectId RegAppTableId => regAppTable;
        public ObjectId Tablestyle { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId TextStyleTableId => textStyleTable;
        public TransactionManager TransactionManager => transactionManager;
    }
}
