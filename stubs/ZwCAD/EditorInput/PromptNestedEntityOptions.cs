// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptNestedEntityOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptNestedEntityOptions : PromptOptions
    {
        protected internal PromptNestedEntityOptions() { }
        public PromptNestedEntityOptions(string message) { Message = message; }
        public bool AllowNone { get; set; }
    }
}
