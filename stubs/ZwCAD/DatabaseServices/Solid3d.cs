// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Solid3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Solid3d : Entity
    {
        internal override string DxfName => "3DSOLID";
        public Solid3d() { }
        /// <summary>
        /// These solid-building members throw NotImplementedException in this stub, unlike ZwCAD,
        /// which builds or measures the solid.
        /// </summary>
        public void CreateExtrudedSolid(Entity profile, Vector3d extrusionDirection, SweepOptions sweepOptions) { throw new NotImplementedException(); }
        public void CreateSweptSolid(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions) { throw new NotImplementedException(); }
        public void ExtrudeFaces(SubentityId[] faceSubentityIds, double height, double taper) { throw new NotImplementedException(); }
        public void Extrude(Region region, double height, double taperAngle) { throw new NotImplementedException(); }
        public Solid3dMassProperties MassProperties => throw new NotImplementedException();
    }
}
