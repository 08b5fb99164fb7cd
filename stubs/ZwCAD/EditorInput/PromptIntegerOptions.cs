// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptIntegerOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptIntegerOptions : PromptNumericalOptions
    {
        protected internal PromptIntegerOptions() { }
        public PromptIntegerOptions(string message) { Message = message; }
        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }
}
