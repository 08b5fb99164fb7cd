// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): CommandResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class CommandResult
    {
        protected internal CommandResult() { }
    }
}
