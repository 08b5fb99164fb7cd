// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Scale3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; }
        internal double Y { get; }
        internal double Z { get; }
        /// <summary>The scaling about the origin by these factors along X, Y and Z.</summary>
        internal Matrix3d GetMatrix() => Matrix3d.Affine(Vector3d.XAxis * X, Vector3d.YAxis * Y, Vector3d.ZAxis * Z, default);
    }
}
