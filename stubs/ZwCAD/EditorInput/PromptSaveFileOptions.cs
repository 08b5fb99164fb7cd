// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptSaveFileOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptSaveFileOptions : PromptFileOptions
    {
        protected internal PromptSaveFileOptions() { }
        public PromptSaveFileOptions(string message) { throw new NotImplementedException(); }
    }
}
