// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): PlanarEntity.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class PlanarEntity : Entity3d
    {
        protected internal PlanarEntity() { Set(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis); }
        public CoordinateSystem3d GetCoordinateSystem() => new CoordinateSystem3d(PointOnPlane, UAxis, VAxis, Normal);
        /// <summary>origin + u·uAxis + v·vAxis.</summary>
        public Point3d EvaluatePoint(Point2d parameter) => PointOnPlane + UAxis * parameter.X + VAxis * parameter.Y;
        public Vector3d Normal { get; private set; }

        /// <summary>The plane's origin and its orthonormal axes (X, Y, normal right-handed).</summary>
        internal Point3d PointOnPlane { get; private set; }
        internal Vector3d UAxis { get; private set; }
        internal Vector3d VAxis { get; private set; }
        /// <summary>Sets origin and axes: u is normalised, v made perpendicular to u in the (u, v) plane.</summary>
        internal void Set(Point3d origin, Vector3d uAxis, Vector3d vAxis)
        {
            var n = uAxis.CrossProduct(vAxis).GetNormal();
            if (n.IsZeroLength()) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            PointOnPlane = origin; UAxis = uAxis.GetNormal(); Normal = n; VAxis = n.CrossProduct(UAxis);
        }
        /// <summary>Signed distance of the point from the plane, along the normal.</summary>
        internal double SignedDistanceTo(Point3d point) => PointOnPlane.GetVectorTo(point).DotProduct(Normal);
        internal bool IsOn(Point3d point) => Math.Abs(SignedDistanceTo(point)) <= Tolerance.Global.EqualPoint;
        internal override Entity3d TransformBy(Matrix3d transform)
        {
            Set(PointOnPlane.TransformBy(transform), UAxis.TransformBy(transform), VAxis.TransformBy(transform));
            return this;
        }
    }
}
