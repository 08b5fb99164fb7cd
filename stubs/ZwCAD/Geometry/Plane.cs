// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Plane.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Plane : PlanarEntity
    {
        /// <summary>The world XY plane through the origin.</summary>
        public Plane() { }
        /// <summary>Its X axis follows the arbitrary-axis rule (world X for a +Z normal, −X for −Z).</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            var n = normal.GetNormal(); var u = n.GetPerpendicularVector();
            Set(origin, u, n.CrossProduct(u));
        }
        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) { Set(origin, uAxis, vAxis); }
    }
}
