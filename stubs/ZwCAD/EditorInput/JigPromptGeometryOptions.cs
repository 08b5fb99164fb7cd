// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptGeometryOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class JigPromptGeometryOptions : JigPromptOptions
    {
        protected internal JigPromptGeometryOptions() { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }
}
