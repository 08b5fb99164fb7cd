using System;
using System.Collections.Generic;
using System.Linq;

namespace lorlaVik.DataStructure
{
    /// <summary>
    /// Helpers that turn single items into collections and collections into text.
    /// </summary>
    public static class CollectionExtensions
    {
        public static List<T> ConvertToList<T>(this T item) => new List<T> { item };

        public static T[] ConvertToArray<T>(this T item) => new T[] { item };

        /// <summary>
        /// The selector's text of each item, joined with separator.
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> items, string separator, Func<T, string> selector) => string.Join(separator, items.Select(selector));

        public static string Join<T>(this IEnumerable<T> items, string separator) => string.Join(separator, items);
    }
}
