// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): Jig.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class Jig
    {
    }
}
