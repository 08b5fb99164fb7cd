using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// VB-style string helpers. Null input never throws: it gives "" or false.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when s contains any of the texts, ignoring case. Empty texts are skipped.
        /// </summary>
        public static bool Any(this string s, string text, params string[] more) =>
            s.Any(new[] { text }.Concat(more ?? new string[0]).ToArray());

        public static bool Any(this string s, string[] texts) =>
            s != null && texts != null && texts.Any(x => !string.IsNullOrEmpty(x) && s.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>
        /// Equal ignoring case; null equals only null.
        /// </summary>
        public static bool Eq(this string s, string that) => string.Equals(s, that, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The first n characters, or the whole string when it is shorter.
        /// </summary>
        public static string Left(this string s, int n) => s == null ? "" : s.Substring(0, Math.Max(0, Math.Min(n, s.Length)));

        /// <summary>
        /// The last n characters, or the whole string when it is shorter.
        /// </summary>
        public static string Right(this string s, int n) => s == null ? "" : s.Substring(s.Length - Math.Max(0, Math.Min(n, s.Length)));

        /// <summary>
        /// The rest of s from the zero-based index start; "" past the end.
        /// </summary>
        public static string Mid(this string s, int start) => s == null || start >= s.Length ? "" : s.Substring(Math.Max(0, start));

        /// <summary>
        /// s with every occurrence of each text removed, in the order given.
        /// </summary>
        public static string Rem(this string s, params string[] texts)
        {
            if (s == null) return "";
            foreach (var t in texts.Where(x => !string.IsNullOrEmpty(x)))
                s = s.Replace(t, "");
            return s;
        }

        public static string Remove(this string s, string text) => s.Rem(text);

        /// <summary>
        /// Replaces in pairs: old, new, old, new... Later pairs see the result of earlier ones; a
        /// last text without a partner is ignored.
        /// </summary>
        public static string Rep(this string s, params string[] pairs)
        {
            if (s == null) return "";
            for (int i = 0; i < pairs.Length - 1; i += 2)
                if (!string.IsNullOrEmpty(pairs[i])) s = s.Replace(pairs[i], pairs[i + 1] ?? "");
            return s;
        }

        /// <summary>
        /// As Rep, with the old texts matched ignoring case.
        /// </summary>
        public static string ReplaceIgnoreCase(this string s, params string[] pairs)
        {
            if (s == null) return "";
            for (int i = 0; i < pairs.Length - 1; i += 2)
                if (!string.IsNullOrEmpty(pairs[i]))
                    s = Regex.Replace(s, Regex.Escape(pairs[i]), (pairs[i + 1] ?? "").Replace("$", "$$"), RegexOptions.IgnoreCase);
            return s;
        }

        /// <summary>
        /// Splits at commas, colons, semicolons and spaces (ASCII or full-width) and drops empty
        /// parts.
        /// </summary>
        public static string[] SplitDefault(this string s) =>
            s == null ? new string[0] : s.Split(new[] { ',', ':', ';', ' ', '，', '：', '；' }, StringSplitOptions.RemoveEmptyEntries);

        public static string[] Split(this string s, string separator) =>
            s == null ? new string[0] : s.Split(new[] { separator }, StringSplitOptions.None);

        /// <summary>
        /// "1", "Yes", "True" and "Có" read as true, ignoring case and surrounding spaces; anything
        /// else is false.
        /// </summary>
        public static bool IsTrue(this string s)
        {
            if (s == null) return false;
            var t = s.Trim().ToUpperInvariant();
            return t == "1" || t == "YES" || t == "TRUE" || t == "CÓ" || t == "CO";
        }
    }
}
