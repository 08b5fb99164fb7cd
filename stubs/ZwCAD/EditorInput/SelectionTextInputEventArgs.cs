// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionTextInputEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class SelectionTextInputEventArgs : System.EventArgs
    {
        protected internal SelectionTextInputEventArgs() { }
        public string Input { get; internal set; }
    }
}
