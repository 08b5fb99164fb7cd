// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptAngleOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptAngleOptions : PromptOptions
    {
        protected internal PromptAngleOptions() { AllowZero = true; }
        public PromptAngleOptions(string message) : this() { Message = message; }
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDefaultValue { get; set; }
        public double DefaultValue { get; set; }
        public Point3d BasePoint { get; set; }
    }
}
