/*
 * Keeps one BoundaryTracer per drawing Database and reuses it while the purpose, options signature
 * and selected handles all match. Each Database gets change handlers on first use. An appended or
 * modified entity, layer or block record drops its entry, and so does any erase, unless a Suppress
 * scope is open. Closing a document removes both its entry and its handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIVELIA.TraceBoundary.Acad;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace TraceBoundary
{
    /// <summary>Cache BoundaryTracer theo (Database, ObjectIds[], options-key);
    /// tự bỏ cache khi bản vẽ thay đổi hoặc bị đóng.</summary>
    public static class TracerCache
    {
        /// <summary>
        /// Counts hits for the whole process; Clear does not reset it.
        /// </summary>
        public static int Hits { get; private set; }

        public static BoundaryTracer Get(Database db,
            ICollection<ObjectId> ids, TbTraceOptions opt,
            string purpose, Func<BoundaryTracer> build,
            out bool hit)
        {
            hit = false;
            if (!opt.Cache)
            {
                // With caching off, any stored tracer for this drawing is dropped and a new one is
                // always built.
                Invalidate(db);
                return build();
            }
            Hook(db);
            // Holds one entry per Database, so a key such as "TB#<signature>#3:<hex>" replaces an
            // entry stored under any other key.
            string key = purpose + "#" + opt.EngineSignature() + "#" + ScopeKey(ids);
            Entry e;
            // Keys must match exactly. Otherwise the tracer is rebuilt and the old entry is
            // overwritten.
            if (entries.TryGetValue(db, out e) && e.Key == key)
            {
                hit = true;
                Hits++;
                return e.Tracer;
            }
            // If build throws, the previous entry stays in place.
            var t = build();
            entries[db] = new Entry { Key = key, Tracer = t };
            return t;
        }

        public static void Invalidate(Database db)
        {
            if (db != null) entries.Remove(db);
        }

        public static void Clear() => entries.Clear();

        sealed class Entry { public string Key; public BoundaryTracer Tracer; }

        sealed class Scope : IDisposable
        {
            /// <summary>
            /// Guards against a second Dispose decrementing the counter twice.
            /// </summary>
            bool done;
            public Scope() { suppress++; }
            public void Dispose() { if (!done) { suppress--; done = true; } }
        }

        /// <summary>
        /// One process-wide counter, so nested Suppress scopes stack. Both handlers ignore events
        /// while it is above 0.
        /// </summary>
        static int suppress;

        /// <summary>Tắt hook (SetField/XData của lệnh không tính là đổi hình),
        /// dùng bọc quanh đoạn CHỈ SỬA DỮ LIỆU trong command.</summary>
        public static IDisposable Suppress() => new Scope();

        static readonly Dictionary<Database, Entry> entries =
            new Dictionary<Database, Entry>();
        static readonly HashSet<Database> hooked = new HashSet<Database>();
        static bool docHooked;

        /// <summary>Mã scope = số phần tử : FNV trên các handle đã sắp xếp.</summary>
        static string ScopeKey(ICollection<ObjectId> ids)
        {
            // A null id set means the whole drawing and gives "ALL", which differs from an empty
            // set's "0:..." key.
            if (ids == null) return "ALL";
            // Sorting makes the key independent of selection order.
            var a = ids.Select(i => i.Handle.Value).OrderBy(h => h).ToArray();
            // A 64-bit FNV-1a hash over the sorted handle values, prefixed with their count.
            ulong h_ = 1469598103934665603UL;
            foreach (var v in a) h_ = (h_ ^ (ulong)v) * 1099511628211UL;
            return a.Length + ":" + h_.ToString("X");
        }

        static void Hook(Database db)
        {
            // Add returns false for a Database already hooked, so its handlers attach only once.
            if (!hooked.Add(db)) return;
            db.ObjectAppended += OnChanged;
            db.ObjectModified += OnChanged;
            db.ObjectErased += OnErased;
            // The document-close handler is registered once for the process, not once per drawing.
            if (!docHooked)
            {
                docHooked = true;
                ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed +=
                    (s, e) =>
                    {
                        var d = e.Document?.Database;
                        if (d == null) return;
                        entries.Remove(d);
                        if (hooked.Remove(d))
                        {
                            d.ObjectAppended -= OnChanged;
                            d.ObjectModified -= OnChanged;
                            d.ObjectErased -= OnErased;
                        }
                    };
            }
        }

        static void OnChanged(object sender, ObjectEventArgs e)
        {
            if (suppress > 0) return; // lệnh tự ghi SetField/XData giữa command, không coi là đổi hình
            var db = sender as Database;
            if (db == null) return;
            // Changes to other object types, such as dictionaries, keep the cached tracer.
            if (e.DBObject is Entity || e.DBObject is LayerTableRecord ||
                e.DBObject is BlockTableRecord)
                entries.Remove(db);
        }

        static void OnErased(object sender, ObjectErasedEventArgs e)
        {
            if (suppress > 0) return;
            var db = sender as Database;
            if (db == null) return;
            // Any erase drops the entry, whatever the object type.
            entries.Remove(db);
        }
    }
}
