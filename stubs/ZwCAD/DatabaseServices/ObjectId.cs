// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectId.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>An object's database and handle; Null has neither.</summary>
    public partial struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database db;
        private readonly long handle;
        public ObjectId() { }
        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }
        /// <summary>The object itself, or null when the id is null or its object has left the database.</summary>
        internal DBObject Target => db?.Lookup(handle);
        /// <summary>Through the top transaction when one is active, else the object itself.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            var tr = db?.TransactionManager.Current;
            if (tr != null) return tr.GetObject(this, mode);
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var o = Target;
            if (o == null || o.erased) throw new Runtime.Exception(ErrorStatus.WasErased);
            return o;
        }
        public override string ToString() { return "(" + handle + ")"; }
        public bool Equals(ObjectId other) { return db == other.db && handle == other.handle; }
        public override bool Equals(object obj) { return obj is ObjectId o && Equals(o); }
        public override int GetHashCode() { return handle.GetHashCode(); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        /// <summary>True when the object is erased or has been removed from its database (an undone append).</summary>
        public bool IsErased { get { if (IsNull) return false; var o = Target; return o == null || o.erased; } }
        public bool IsNull => db == null;
        public Database Database => db;
        public Handle Handle => new Handle(handle);
        public IntPtr OldIdPtr => new IntPtr(handle);
        public RXClass ObjectClass { get { var o = Target; return o == null ? null : RXClass.Of(o); } }
        public static ObjectId Null => default;
    }
}
