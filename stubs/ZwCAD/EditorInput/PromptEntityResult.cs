// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptEntityResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptEntityResult : PromptResult
    {
        protected internal PromptEntityResult() { }
        public ObjectId ObjectId { get; internal set; }
    }
}
