// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): KeywordCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class KeywordCollection : IEnumerable
    {
        private readonly List<Keyword> items = new List<Keyword>();
        protected internal KeywordCollection() { }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        /// <summary>"[Yes/No]", followed by " &lt;No&gt;" for the default unless showNoDefault.</summary>
        public string GetDisplayString(bool showNoDefault)
        {
            if (items.Count == 0) return "";
            string s = "[" + string.Join("/", items.Select(k => k.DisplayName)) + "]";
            Keyword d = string.IsNullOrEmpty(Default) ? null : Match(Default);
            return showNoDefault || d == null ? s : s + " <" + d.DisplayName + ">";
        }
        public void Add(string globalName, string localName, string displayName) => items.Add(new Keyword { GlobalName = globalName, LocalName = localName, DisplayName = displayName });
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Clear() => items.Clear();
        public int Count => items.Count;
        public string Default { get; set; }

        /// <summary>The keyword typed as its global, local or display name, or as the start of one local name.</summary>
        internal Keyword Match(string answer)
        {
            Func<string, bool> same = n => string.Equals(n, answer, StringComparison.OrdinalIgnoreCase);
            Keyword k = items.FirstOrDefault(x => same(x.GlobalName) || same(x.LocalName) || same(x.DisplayName));
            if (k != null || answer.Length == 0) return k;
            var starts = items.Where(x => x.LocalName.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0] : null;
        }
    }
}
