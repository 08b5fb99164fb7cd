// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ResultBuffer.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ResultBuffer : RXObject
    {
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { throw new NotImplementedException(); }
        public TypedValue[] AsArray() { throw new NotImplementedException(); }
        public void Add(TypedValue value) { throw new NotImplementedException(); }
    }
}
