// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptStatus.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum PromptStatus { Error, Keyword, None, OK, Cancel }
}
