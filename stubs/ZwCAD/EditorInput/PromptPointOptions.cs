// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptPointOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptPointOptions : PromptCornerOptions
    {
        protected internal PromptPointOptions() { }
        public PromptPointOptions(string message) { Message = message; }
        public bool UseBasePoint { get; set; }
    }
}
