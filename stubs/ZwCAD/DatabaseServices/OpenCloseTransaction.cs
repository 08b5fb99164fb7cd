// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): OpenCloseTransaction.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A transaction outside the manager's count: its Commit is final even inside another transaction.</summary>
    public partial class OpenCloseTransaction : Transaction
    {
        protected internal OpenCloseTransaction() { }
    }
}
