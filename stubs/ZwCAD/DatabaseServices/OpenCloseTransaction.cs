// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): OpenCloseTransaction.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class OpenCloseTransaction : Transaction
    {
        protected internal OpenCloseTransaction() { }
    }
}
