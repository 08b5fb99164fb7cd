// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ResultBuffer.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ResultBuffer : RXObject
    {
        private List<TypedValue> items = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { items.AddRange(values); }
        public TypedValue[] AsArray() { return items.ToArray(); }
        public void Add(TypedValue value) { items.Add(value); }
        public override object Clone() { var c = (ResultBuffer)base.Clone(); c.items = new List<TypedValue>(items); return c; }
        public override string ToString() { return "(" + string.Join("", items) + ")"; }
    }
}
