// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TransactionManager.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class TransactionManager : RXObject
    {
        protected internal TransactionManager() { }
        public OpenCloseTransaction StartOpenCloseTransaction() { throw new NotImplementedException(); }
        public Transaction StartTransaction() { throw new NotImplementedException(); }
        public int NumberOfActiveTransactions => throw new NotImplementedException();
        public Transaction TopTransaction => throw new NotImplementedException();
    }
}
