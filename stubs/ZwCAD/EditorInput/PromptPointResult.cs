// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptPointResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptPointResult : PromptResult
    {
        protected internal PromptPointResult() { }
        public Point3d Value { get; internal set; }
    }
}
