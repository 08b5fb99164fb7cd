// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptFileOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class PromptFileOptions : PromptOptions
    {
        protected internal PromptFileOptions() { }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string InitialFileName { get; set; }
    }
}
