// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptCornerOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptCornerOptions : PromptOptions
    {
        protected internal PromptCornerOptions() { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
    }
}
