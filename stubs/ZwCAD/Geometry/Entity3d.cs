// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Entity3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class Entity3d : DisposableWrapper
    {
        protected internal Entity3d() { }
        /// <summary>
        /// Parallel projection along projectDirection onto the plane. Lines and segments stay
        /// linear; a circular arc stays circular when its plane is parallel to the target plane.
        /// </summary>
        public Entity3d GetProjectedEntity(Plane projectionPlane, Vector3d projectDirection)
        {
            var n = projectionPlane.Normal; var o = projectionPlane.PointOnPlane;
            double dn = projectDirection.DotProduct(n);
            if (Math.Abs(dn) <= Tolerance.Global.EqualVector * projectDirection.Length) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            Point3d P(Point3d p) => p - projectDirection * (o.GetVectorTo(p).DotProduct(n) / dn);
            switch (this)
            {
                case LineSegment3d s: return new LineSegment3d(P(s.StartPoint), P(s.EndPoint));
                case Line3d l: return new Line3d(P(l.PointOnLine), P(l.PointOnLine + l.Direction));
                case CircularArc3d a when a.Normal.IsParallelTo(n, new Tolerance(1e-9, 1e-9)):
                    var r = a.ReferenceVector; var c = P(a.Center);
                    var s0 = P(a.Center + r); var s1 = P(a.Center + a.Normal.CrossProduct(r));
                    var nr = c.GetVectorTo(s0); var nv = c.GetVectorTo(s1);
                    return new CircularArc3d(c, nr.CrossProduct(nv).GetNormal(), nr.GetNormal(), a.Radius * nr.Length, a.StartAngle, a.EndAngle);
            }
            throw new NotImplementedException();
        }
        /// <summary>Transforms this entity in place and returns it.</summary>
        internal virtual Entity3d TransformBy(Matrix3d transform) => throw new NotImplementedException();
    }
}
