/*
 * Builds 3D solids from a curve and runs two interactive drag previews for copying entities. Both
 * solid builders first turn the curve into a region and return null when that fails. The
 * one-argument Extrude only supplies a straight Z vector. The two jigs share one pattern: Sampler
 * reads the cursor into dragPoint, then WorldDraw draws the held entities under a transform from
 * basePoint to dragPoint. The rotating jig also turns them and keeps the last matrix for the
 * caller to read.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class Make3ds
    {
        /// <summary>
        /// Sweeps the region made from cv along the path entity ent with default sweep options, and
        /// returns null rather than an empty solid when cv gives no region.
        /// </summary>
        public static Solid3d Swept(this Curve cv, Entity ent)
        {
            Region reg = cv.ToRegion();
            if (reg != null)
            {
                Solid3d rb1 = new Solid3d();
                rb1.CreateSweptSolid(reg, ent, new SweepOptions());
                return rb1;
            }

            return null;

        }
        /// <summary>
        /// Extrudes the region from cv along the vector (x, y, z), whose length sets the height,
        /// and returns null when no region can be made.
        /// </summary>
        public static Solid3d Extrude(this Curve cv, double x, double y, double z)
        {
            Region reg = cv.ToRegion();
            if (reg != null)
            {
                Solid3d rb1 = new Solid3d();
                rb1.CreateExtrudedSolid(reg, new Vector3d(x, y, z), new SweepOptions());
                return rb1;
            }

            return null;

        }
        /// <summary>
        /// Extrudes straight along Z by z, 1 when not given.
        /// </summary>
        public static Solid3d Extrude(this Curve cv, double z=1)
        {
            return Extrude(cv, 0, 0,z);
        }
    }
    /// <summary>
    /// Drag preview that moves and rotates a set of objects. After dragging, Transform holds the
    /// matrix drawn last, so the caller can give real objects the same placement.
    /// </summary>
    public class CopyAndRotateJig : DrawJig
    {
        public Point3d basePoint;
        public Point3d dragPoint;
        Matrix3d xform;
        private DBObjectCollection dbs1;
        private JigPromptPointOptions options;
        public CopyAndRotateJig(DBObjectCollection _dbs1, Point3d basePoint, JigPromptPointOptions options)
        {
            this.basePoint = basePoint;
            dbs1 = _dbs1;
            this.options=options;
        }
        /// <summary>
        /// Set only inside WorldDraw, so it stays at its default value until the first preview is
        /// drawn.
        /// </summary>
        public Matrix3d Transform
        {
            get { return xform; }
        }
        protected override bool WorldDraw(ZwSoft.ZwCAD.GraphicsInterface.WorldDraw draw)
        {
            ZwSoft.ZwCAD.GraphicsInterface.WorldGeometry geo = draw.Geometry;
            double angRad = basePoint.GetAngleTo(dragPoint);
            // PostMultiplyBy puts the displacement on the right, so points are first moved by the
            // basePoint-to-dragPoint vector and then rotated by angRad about dragPoint. The moved
            // basePoint lands on the pivot and stays there.
            xform = Matrix3d.Rotation(angRad, Vector3d.ZAxis, dragPoint) // by ang around Z axis
                     .PostMultiplyBy(Matrix3d.Displacement(basePoint.GetVectorTo(dragPoint))); // move by vector between locations
            geo.PushModelTransform(xform);
            geo.Draw(dbs1); // just add the collection, no need to iterate
            geo.PopModelTransform();
            // We just need to return true to continue
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Set the drag point to the acquired location
            PromptPointResult res = prompts.AcquirePoint(options);
            // When the cursor has not moved, NoChange spares a redraw. Any other point becomes the
            // new dragPoint.
            if (res.Value.IsEqualTo(dragPoint))
                return SamplerStatus.NoChange;
            else
            {
                dragPoint = res.Value;
                return SamplerStatus.OK;
            }
        }
    }
    /// <summary>
    /// Drag preview that only translates: the entities follow the cursor by the vector from
    /// basePoint to dragPoint.
    /// </summary>
    public class CopyJig : DrawJig
    {
        public  Point3d basePoint;
        public  Point3d dragPoint;
        List<Entity> entities;
        JigPromptPointOptions options;
        public  CopyJig(DBObjectCollection ents, Point3d _basePoint, JigPromptPointOptions _options)
        {
            basePoint = _basePoint;
            // Kept as a typed list so WorldDraw can draw each entity in turn.
            entities = ents.ToList<Entity>();
            options = _options;
        }
        protected override bool WorldDraw(ZwSoft.ZwCAD.GraphicsInterface.WorldDraw draw)
        {
            ZwSoft.ZwCAD.GraphicsInterface.WorldGeometry geo = draw.Geometry;
            Matrix3d xform = Matrix3d.Displacement(basePoint.GetVectorTo(dragPoint));
            geo.PushModelTransform(xform);
            foreach (Entity ob1 in entities)
            {
                geo.Draw(ob1);
            }
            geo.PopModelTransform();
            // We just need to return true to continue
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Set the drag point to the acquired location
            PromptPointResult res = prompts.AcquirePoint(options);
            // Any non-OK prompt status, such as Escape, ends the drag with Cancel and leaves
            // dragPoint as it was.
            if (res.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                return SamplerStatus.Cancel;
            dragPoint = res.Value;
            return SamplerStatus.OK;
        }
    }
}
