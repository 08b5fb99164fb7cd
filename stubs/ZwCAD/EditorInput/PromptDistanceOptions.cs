// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptDistanceOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptDistanceOptions : PromptNumericalOptions
    {
        protected internal PromptDistanceOptions() { }
        public PromptDistanceOptions(string message) { Message = message; }
        public bool UseBasePoint { get; set; }
        public double DefaultValue { get; set; }
        public Point3d BasePoint { get; set; }
    }
}
