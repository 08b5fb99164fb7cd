// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptOpenFileOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptOpenFileOptions : PromptFileOptions
    {
        protected internal PromptOpenFileOptions() { }
        public PromptOpenFileOptions(string message) { throw new NotImplementedException(); }
        public bool TransferRemoteFiles { get; set; }
    }
}
