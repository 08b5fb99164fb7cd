// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TransactionManager.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class TransactionManager : RXObject
    {
        internal readonly Database db;
        /// <summary>The active transactions, innermost last, open-close ones included.</summary>
        internal readonly List<Transaction> active = new List<Transaction>();
        protected internal TransactionManager() { }
        internal TransactionManager(Database db) { this.db = db; }
        /// <summary>The innermost active transaction of either kind; appends, erasures and upgrades are recorded in it.</summary>
        internal Transaction Current => active.Count == 0 ? null : active[active.Count - 1];
        public OpenCloseTransaction StartOpenCloseTransaction() { return Start(new OpenCloseTransaction()); }
        public Transaction StartTransaction() { return Start(new Transaction()); }
        private T Start<T>(T tr) where T : Transaction { tr.manager = this; active.Add(tr); return tr; }
        public int NumberOfActiveTransactions => active.Count(t => !(t is OpenCloseTransaction));
        public Transaction TopTransaction => active.LastOrDefault(t => !(t is OpenCloseTransaction));
    }
}
