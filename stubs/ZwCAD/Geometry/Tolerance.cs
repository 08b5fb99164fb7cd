// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Tolerance.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) : this() { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualPoint { get; }
        internal double EqualVector { get; }
        /// <summary>The CAD's default: 1e-12 for vectors, 1e-10 for points.</summary>
        internal static Tolerance Global => new Tolerance(1e-12, 1e-10);
    }
}
