// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): Keyword.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class Keyword
    {
        protected internal Keyword() { }
        public string DisplayName { get; set; }
        public string GlobalName { get; set; }
        public string LocalName { get; set; }
    }
}
