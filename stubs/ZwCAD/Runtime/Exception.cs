// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): Exception.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    /// <summary>What the CAD throws on failure; the message is the status name ("eInvalidInput") unless given.</summary>
    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus value, string message) : base(message) { ErrorStatus = value; }
        public Exception(ErrorStatus value) : this(value, "e" + value) { }
        public ErrorStatus ErrorStatus { get; }
    }
}
