// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): SamplerStatus.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum SamplerStatus { Cancel, NoChange, OK }
}
