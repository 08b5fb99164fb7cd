// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LinearEntity2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>Through PointOnLine (parameter 0) and PointOnLine + Vector (parameter 1).</summary>
    public abstract partial class LinearEntity2d : Curve2d
    {
        internal Point2d PointOnLine { get; private protected set; }
        internal Vector2d Vector { get; private protected set; }
        internal override Point2d EvaluatePoint(double parameter) => PointOnLine + Vector.MultiplyBy(parameter);
    }
}
