// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LinearEntity2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class LinearEntity2d : Curve2d
    {
    }
}
