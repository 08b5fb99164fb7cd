// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): ErrorStatus.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public enum ErrorStatus { NoActiveTransactions, NullObjectId, OK }
}
