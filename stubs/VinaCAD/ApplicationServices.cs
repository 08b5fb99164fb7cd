// Stand-in for VinaCAD's .NET API (Prima.VinaCAD.ApplicationServices): the application, its
// system variables, the open documents, their command line input and command events.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Teigha.DatabaseServices;

// The host program (stubs/VinaCAD.Host) opens drawings, reads queued input and raises command events.
[assembly: InternalsVisibleTo("vinacad")]

namespace Prima.VinaCAD.ApplicationServices
{
    public static class Application
    {
        static readonly Dictionary<string, object> _vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["FILEDIA"] = (short)1,
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            if (!_vars.TryGetValue(name, out object value)) throw new ArgumentException("Unknown system variable " + name);
            return value;
        }

        /// <summary>Like the CAD, a value of another type than the variable's is refused.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            object old = GetSystemVariable(name);
            if (value == null || value.GetType() != old.GetType())
                throw new ArgumentException("Invalid value for " + name + ": " + value + " (" + value?.GetType().Name + ")");
            _vars[name] = value;
        }
    }

    public class DocumentCollection
    {
        internal DocumentCollection() { }

        public Document MdiActiveDocument { get; private set; }

        /// <summary>Opens an empty drawing and makes it active and working.</summary>
        internal Document Open()
        {
            var doc = new Document(new Database());
            MdiActiveDocument = doc;
            HostApplicationServices.WorkingDatabase = doc.Database;
            return doc;
        }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

        public string GlobalCommandName { get; }
    }

    public class Document
    {
        readonly StringBuilder _input = new StringBuilder();

        internal Document(Database database) { Database = database; }

        public Database Database { get; }

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        /// <summary>Queues the text as if typed at the command line; the host runs it once idle.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            _input.Append(command);
        }

        /// <summary>Returns the queued text and empties the queue.</summary>
        internal string TakeInput()
        {
            string text = _input.ToString();
            _input.Clear();
            return text;
        }

        internal void RaiseCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandFailed(string name) => CommandFailed?.Invoke(this, new CommandEventArgs(name));
    }
}
