// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptDoubleOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptDoubleOptions : PromptNumericalOptions
    {
        protected internal PromptDoubleOptions() { }
        public PromptDoubleOptions(string message) { Message = message; }
        public double DefaultValue { get; set; }
    }
}
