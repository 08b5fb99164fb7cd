// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): Document.
// The host program opens one drawing; its command loop raises the command events.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class Document
    {
        private readonly Editor editor;
        protected internal Document() { }
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            editor = new Editor(this);
        }
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;
        public event EventHandler ViewChanged;
        public DocumentLock LockDocument() => new DocumentLock();
        /// <summary>Queues the text as typed input, read after the running command ends (see CommandLine.Send).</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => CommandLine.Send(command);
        public Database Database { get; }
        public Editor Editor => editor;
        public string Name { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;

        internal void OnCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandFailed(string name) => CommandFailed?.Invoke(this, new CommandEventArgs(name));
    }
}
