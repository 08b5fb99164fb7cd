// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): Document.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class Document
    {
        protected internal Document() { }
        public event CommandEventHandler CommandWillStart;
        public event EventHandler ViewChanged;
        public DocumentLock LockDocument() { throw new NotImplementedException(); }
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) { throw new NotImplementedException(); }
        public Database Database => throw new NotImplementedException();
        public Editor Editor => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
        public TransactionManager TransactionManager => throw new NotImplementedException();
    }
}
