// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): Exception.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus value, string message) { throw new NotImplementedException(); }
        public Exception(ErrorStatus value) { throw new NotImplementedException(); }
        public ErrorStatus ErrorStatus => throw new NotImplementedException();
    }
}
