// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Intersect.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum Intersect { ExtendArgument, ExtendBoth, ExtendThis, OnBothOperands }
}
