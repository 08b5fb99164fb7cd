// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionFilter.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectionFilter
    {
        private readonly TypedValue[] values = new TypedValue[0];
        protected internal SelectionFilter() { }
        public SelectionFilter(TypedValue[] value) { values = value ?? values; }

        /// <summary>
        /// Whether an entity passes the filter: every item must match; DXF name (0), layer (8) and
        /// colour number (62) are tested, other codes (operators, xdata) are not.
        /// </summary>
        internal bool Accepts(Entity e, string dxfName)
        {
            foreach (TypedValue tv in values)
            {
                string s = Convert.ToString(tv.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (tv.TypeCode == 0 && !WcMatch(dxfName, s)) return false;
                if (tv.TypeCode == 8 && !WcMatch(e.Layer, s)) return false;
                if (tv.TypeCode == 62 && e.ColorIndex.ToString() != s) return false;
            }
            return true;
        }

        /// <summary>The CAD's wildcard match: comma-separated patterns with * ? # @ [..] and a leading ~ for "not".</summary>
        internal static bool WcMatch(string text, string patterns)
        {
            foreach (string p in patterns.Split(','))
            {
                bool not = p.StartsWith("~");
                var rx = new System.Text.StringBuilder("^");
                foreach (char c in not ? p.Substring(1) : p)
                    rx.Append(c == '*' ? ".*" : c == '?' ? "." : c == '#' ? "[0-9]" : c == '@' ? "[A-Za-z]"
                        : c == '[' || c == ']' ? c.ToString() : System.Text.RegularExpressions.Regex.Escape(c.ToString()));
                bool m = System.Text.RegularExpressions.Regex.IsMatch(text ?? "", rx.Append('$').ToString(),
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (m != not) return true;
            }
            return false;
        }
    }
}
