// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Tolerance.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) : this() { throw new NotImplementedException(); }
        public double EqualPoint => throw new NotImplementedException();
    }
}
