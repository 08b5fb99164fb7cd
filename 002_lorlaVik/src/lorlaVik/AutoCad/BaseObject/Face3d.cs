/*
 * Describes one face of a Solid3d through its vertex list, averaged center, subentity id,
 * planarity and normal. It can extrude that face on the owning solid.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObject
{
    public class Face3d
    {
        public Face Face { get; set; }
        public Solid3d Solid3d { get; set; }
        public Point3d AveragePoint { get; set; }//实体最终的中间位置
        public List<Point3d> Vertices { get; set; }
        public SubentityId SubentityPathId { get; set; }
        public bool IsPlanar { get; set; }
        public Vector3d Normal { get; set; }

        /// <summary>
        /// The list is stored by reference, not copied. AveragePoint is computed only here, so
        /// later edits to Vertices leave it stale.
        /// </summary>
        public Face3d(List<Point3d> _Vertices)
        {
            this.Vertices = _Vertices;
            AveragePoint = Vertices.AveragePoint();
        }

        /// <summary>
        /// Solid3d and SubentityPathId must be assigned before this call, because the face is
        /// identified to ZwCAD only through them.
        /// </summary>
        public void ExtrudeFaces(double height, double taper)
        {
            Solid3d.ExtrudeFaces(SubentityPathId.ConvertToArray(), height, taper);
        }
    }
}
