// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBObject.
// Members that no job reaches throw NotImplementedException.

using System.Reflection;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBObject : Drawable
    {
        // Set while the object is in a database (see Database.Add).
        internal Database db;
        internal long handle;
        internal ObjectId ownerId, extDict;
        internal bool erased;
        // One array per registered application, each starting with its 1001 group; replaced, never changed in place.
        private List<TypedValue[]> xdata;

        protected internal DBObject() { }
        /// <summary>The object's DXF name, as ObjectId.ObjectClass.DxfName gives it.</summary>
        internal virtual string DxfName => "OBJECT";
        /// <summary>Called once the object has been added to a database (Database, ObjectId and OwnerId set).</summary>
        internal virtual void OnAddedToDatabase() { }

        public ObjectId SetField(Field field) { throw new NotImplementedException(); }
        public ObjectIdCollection GetPersistentReactorIds() { throw new NotImplementedException(); }
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var g = xdata?.FirstOrDefault(a => string.Equals((string)a[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return g == null ? null : new ResultBuffer(g);
        }
        public void CreateExtensionDictionary()
        {
            if (!extDict.IsNull) return;
            if (db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            Database.Touch(this);
            extDict = db.Add(new DBDictionary(), ObjectId);
        }
        public void DowngradeOpen() { }
        public void Erase() { Erase(true); }
        public void Erase(bool erasing)
        {
            if (erased == erasing) return;
            Database.Touch(this);
            erased = erasing;
            db?.RaiseErased();
        }
        public void UpgradeOpen() { Database.Touch(this); }
        public bool IsErased => erased;
        /// <summary>Not in a database, or opened for write (or appended) in an active transaction.</summary>
        public bool IsWriteEnabled => db == null || db.TransactionManager.active.Any(t => t.OpenForWrite(this));
        public Database Database => db;
        public Drawable Drawable => this;
        public ObjectId ExtensionDictionary => extDict;
        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(db, handle);
        public ObjectId OwnerId => ownerId;
        /// <summary>
        /// Gets every application's data; setting replaces the data of each application named
        /// (1001) in the buffer, and a name alone removes that application's data.
        /// </summary>
        public ResultBuffer XData
        {
            get { return xdata == null || xdata.Count == 0 ? null : new ResultBuffer(xdata.SelectMany(a => a).ToArray()); }
            set
            {
                if (value == null) return;
                var list = xdata == null ? new List<TypedValue[]>() : new List<TypedValue[]>(xdata);
                var all = value.AsArray();
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i].TypeCode != (short)DxfCode.ExtendedDataRegAppName) continue;
                    int j = i + 1;
                    while (j < all.Length && all[j].TypeCode != (short)DxfCode.ExtendedDataRegAppName) j++;
                    var app = (string)all[i].Value;
                    if (db != null && db.RegAppTableId.Target is SymbolTable apps && !apps.Has(app))
                        throw new Runtime.Exception(ErrorStatus.RegappIdNotFound);
                    int k = list.FindIndex(a => string.Equals((string)a[0].Value, app, StringComparison.OrdinalIgnoreCase));
                    var group = all.Skip(i).Take(j - i).ToArray();
                    if (k >= 0 && group.Length == 1) list.RemoveAt(k);
                    else if (k >= 0) list[k] = group;
                    else if (group.Length > 1) list.Add(group);
                    i = j - 1;
                }
                Database.Touch(this);
                xdata = list;
            }
        }

        /// <summary>A detached copy: no database, no id, not erased, no extension dictionary; XData kept.</summary>
        public override object Clone()
        {
            var c = (DBObject)base.Clone();
            c.db = null; c.handle = 0; c.ownerId = ObjectId.Null; c.extDict = ObjectId.Null; c.erased = false;
            return c;
        }

        /// <summary>A copy of the whole state, database bookkeeping included, for a transaction to restore.</summary>
        internal DBObject TakeSnapshot()
        {
            var s = (DBObject)Clone();
            s.db = db; s.handle = handle; s.ownerId = ownerId; s.extDict = extDict; s.erased = erased;
            FillSnapshot(s);
            return s;
        }
        /// <summary>Puts into a snapshot what Clone leaves out of a copy.</summary>
        internal virtual void FillSnapshot(DBObject snapshot) { }

        /// <summary>Copies every instance field of a snapshot back into this object.</summary>
        internal void RestoreFrom(DBObject s)
        {
            for (var t = GetType(); t != typeof(DBObject).BaseType; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(this, f.GetValue(s));
        }
    }
}
