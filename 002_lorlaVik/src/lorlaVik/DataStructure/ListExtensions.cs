using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.DataStructure
{
    /// <summary>
    /// Helpers on lists: adding many items at once, cloning CAD objects, reading from the end.
    /// </summary>
    public static class ListExtensions
    {
        public static void Add<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null) list.AddRange(items);
        }

        /// <summary>
        /// Adds the objects of dbs that are of type T; others are skipped.
        /// </summary>
        public static void Add<T>(this List<T> list, DBObjectCollection dbs) where T : DBObject
        {
            if (dbs == null) return;
            foreach (DBObject item in dbs)
                if (item is T t) list.Add(t);
        }

        /// <summary>
        /// Adds each item that the list does not contain yet.
        /// </summary>
        public static void AddIf<T>(this List<T> list, params T[] items) => list.AddIf((IEnumerable<T>)items);

        public static void AddIf<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (var item in items)
                if (!list.Contains(item)) list.Add(item);
        }

        /// <summary>
        /// A new list of copies of the objects. The copies belong to no database.
        /// </summary>
        public static List<T> Clone<T>(this List<T> dbs) where T : DBObject => dbs.Select(x => x.Clone() as T).ToList();

        /// <summary>
        /// n counts from the end, so Last(1) is the last item and Last(2) the one before.
        /// </summary>
        public static T Last<T>(this IList<T> items, int n) => items[items.Count - n];

        /// <summary>
        /// All items but the last, as a new list; the source is left unchanged.
        /// </summary>
        public static List<T> RemoveLast<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            if (list.Count > 0) list.RemoveAt(list.Count - 1);
            return list;
        }

        /// <summary>
        /// The items that are not equal to item.
        /// </summary>
        public static List<T> Except<T>(this IEnumerable<T> items, T item) => items.Where(x => !EqualityComparer<T>.Default.Equals(x, item)).ToList();
    }
}
