// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SelectionTextInputEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);
}
