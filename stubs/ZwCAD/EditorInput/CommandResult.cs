// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): CommandResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    /// <summary>What Editor.CommandAsync returns; the command has already run, so awaiting it completes at once.</summary>
    public partial class CommandResult : System.Runtime.CompilerServices.INotifyCompletion
    {
        protected internal CommandResult() { }
        public CommandResult GetAwaiter() => this;
        public bool IsCompleted => true;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => continuation();
    }
}
