// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Transaction.
// Members that no job reaches throw NotImplementedException.

using System.Runtime.CompilerServices;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a snapshot of each object the first time it is opened for write, and the objects
    /// appended under it. Commit hands both to the enclosing transaction (or, outermost, raises
    /// ObjectModified); Abort or Dispose without Commit restores the snapshots and takes the
    /// appended objects out of the drawing.
    /// </summary>
    public partial class Transaction : RXObject
    {
        private sealed class ByReference : IEqualityComparer<DBObject>
        {
            public bool Equals(DBObject a, DBObject b) { return ReferenceEquals(a, b); }
            public int GetHashCode(DBObject o) { return RuntimeHelpers.GetHashCode(o); }
        }
        internal TransactionManager manager;
        private bool ended;
        private readonly Dictionary<DBObject, DBObject> snapshots = new Dictionary<DBObject, DBObject>(new ByReference());
        private readonly List<DBObject> appended = new List<DBObject>();
        private readonly HashSet<DBObject> appendedSet = new HashSet<DBObject>(new ByReference());

        protected internal Transaction() { }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var o = id.Target;
            if (o == null || (o.erased && !openErased)) throw new Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite) Snapshot(o);
            return o;
        }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return GetObject(id, mode, openErased, false); }
        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false, false); }
        public void Abort() { End(false); }
        /// <summary>Makes this transaction undo the append of obj (already in the database) on Abort.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (add && obj.db != null) RecordAppend(obj); }
        public void Commit() { End(true); }
        protected internal override void DeleteUnmanagedObject() { End(false); }

        internal void Snapshot(DBObject o) { if (!appendedSet.Contains(o) && !snapshots.ContainsKey(o)) snapshots.Add(o, o.TakeSnapshot()); }
        internal void RecordAppend(DBObject o) { if (appendedSet.Add(o)) appended.Add(o); }
        internal bool OpenForWrite(DBObject o) { return snapshots.ContainsKey(o) || appendedSet.Contains(o); }

        private void End(bool commit)
        {
            if (ended) return;
            ended = true;
            manager.active.Remove(this);
            var parent = this is OpenCloseTransaction ? null : manager.Current;
            if (commit && parent != null)
            {
                foreach (var kv in snapshots) if (!parent.snapshots.ContainsKey(kv.Key)) parent.snapshots.Add(kv.Key, kv.Value);
                foreach (var o in appended) parent.RecordAppend(o);
            }
            else if (commit)
            {
                foreach (var o in snapshots.Keys) if (o.db != null && !appendedSet.Contains(o)) o.db.RaiseModified(o);
            }
            else
            {
                foreach (var kv in snapshots) kv.Key.RestoreFrom(kv.Value);
                for (int i = appended.Count - 1; i >= 0; i--) appended[i].db?.Remove(appended[i]);
            }
        }
    }
}
