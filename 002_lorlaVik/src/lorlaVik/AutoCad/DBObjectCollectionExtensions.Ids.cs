using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Opening ids in a caller's transaction. Objects that are not of type T, or that the predicate
    /// rejects, are left out; the order of the ids is kept.
    /// </summary>
    public static partial class DBObjectCollectionExtensions
    {
        public static List<T> ToList<T>(this List<ObjectId> ids, Transaction tr, OpenMode om, Func<T, bool> predicate) where T : DBObject =>
            OpenAll(ids, tr, om, predicate);

        public static List<T> ToList<T>(this ObjectIdCollection ids, Transaction tr, OpenMode om, Func<T, bool> predicate) where T : DBObject =>
            OpenAll(ids.Cast<ObjectId>(), tr, om, predicate);

        /// <summary>
        /// The objects of type T in dbs, in their order.
        /// </summary>
        public static List<T> ToList<T>(this List<DBObject> dbs) where T : DBObject => dbs.OfType<T>().ToList();

        /// <summary>
        /// Copies of the matching objects, opened for read. The copies belong to no database.
        /// </summary>
        public static List<T> Clone<T>(this List<ObjectId> ids, Transaction tr, Func<T, bool> predicate) where T : DBObject =>
            OpenAll(ids, tr, OpenMode.ForRead, predicate).Select(x => x.Clone() as T).ToList();

        /// <summary>
        /// A copy of the object, or null when it is not a T.
        /// </summary>
        public static T Clone<T>(this ObjectId id) where T : DBObject => id.Clone() as T;

        private static List<T> OpenAll<T>(IEnumerable<ObjectId> ids, Transaction tr, OpenMode om, Func<T, bool> predicate) where T : DBObject
        {
            var res = new List<T>();
            foreach (var id in ids)
                if (tr.GetObject(id, om) is T t && (predicate == null || predicate(t)))
                    res.Add(t);
            return res;
        }
    }

    public static partial class SS
    {
        public static List<T> ToDBS<T>(this IEnumerable<ObjectId> ids, Transaction tr, OpenMode om, Func<T, bool> predicate) where T : DBObject =>
            ids.ToList().ToList<T>(tr, om, predicate);
    }
}
