/*
 * Exposes a Solid3d's centroid as an extension method, read from its mass properties.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class Solid3dExtensions
    {
        public static Point3d Centroid(this Solid3d obj)
        {
            return obj.MassProperties.Centroid;
        }
    }
}
