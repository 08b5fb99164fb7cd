/*
 * Static helpers over ZwCAD database objects: turning hexadecimal handle text into an ObjectId,
 * measuring bounding extents and their centres, finding owner and block names, reading and writing
 * the text of text-like entities, and moving lines or polylines so that they end on a boundary
 * curve. Methods that take an ObjectId start their own transaction, then commit or abort it before
 * they return. Methods that take an Entity, Line or Polyline work on an object the caller already
 * has open and change it in place.
 */
using System;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD;
using ZwSoft.ZwCAD.EditorInput;
using lorlaVik;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using System.Runtime.CompilerServices;

namespace lorlaVik.AutoCad
{
    public static class Ents
    {
        /// <summary>
        /// Parses the handle as hexadecimal, so "1A" becomes handle 26, and looks it up in the
        /// working database without creating a new id. A parse failure or a handle that is not
        /// found is swallowed and gives ObjectId.Null.
        /// </summary>
        public static ObjectId FromHandleText(string handle)
        {
            ObjectId id = ObjectId.Null;
            try
            {
                id = HostApplicationServices.WorkingDatabase.GetObjectId(false, new Handle(long.Parse(handle, System.Globalization.NumberStyles.AllowHexSpecifier)), 0);
            }
            catch { }
            return id;
        }
        /// <summary>
        /// Takes the middle of the entity's bounds, so the object must be an Entity whose Bounds
        /// has a value.
        /// </summary>
        public static Point3d GeometryCenter(DBObject d)
        {
            return Coords.MidPoint((d as Entity).Bounds.Value);
        }
        public static Point3d GeometryCenter(DBObjectCollection dbs)
        {
            return Coords.MidPoint(GeometricExtents(dbs));
        }
        /// <summary>
        /// Joins the bounds of every entity in the collection. Non-entities and entities without
        /// bounds are skipped. If nothing has bounds, a default Extents3d is returned.
        /// </summary>
        public static Extents3d GeometricExtents(DBObjectCollection dbs)
        {
            Extents3d ext1 = new Extents3d();
            bool first = true;
            foreach (DBObject item in dbs)
            {
                Entity curve = item as Entity;
                if (curve != null)
                {
                    if (curve.Bounds.HasValue)
                    {
                        // The first bounds found seed the result, so the default extents never
                        // take part in the union.
                        if (first)
                        {
                            ext1 = curve.Bounds.Value;
                            first = false;
                        }
                        else
                        {
                            ext1.AddExtents(curve.Bounds.Value);
                        }
                    }
                }
            }
            return ext1;
        }
        /// <summary>
        /// Opens the object read-only in the active document's database and returns its runtime
        /// class.
        /// </summary>
        public static Type TypeOf(this ObjectId id)
        {
            Type t = null;
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                t = tr.GetObject(id, OpenMode.ForRead).GetType();
                tr.Commit();
            }
            return t;
        }

        /// <summary>
        /// Returns the name of the BlockReference that owns the entity, for example an attribute
        /// reference inside an inserted block. The result is "" when the object is not an entity or
        /// its owner is not a block reference.
        /// </summary>
        public static string OwnerBlockName(ObjectId m_objId)
        {
            string k = "";
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
               
                if (tr.GetObject(m_objId, OpenMode.ForRead) is Entity ent)
                {
                    if (tr.GetObject(ent.OwnerId, OpenMode.ForRead) is BlockReference br)
                    {
                        k = br.Name;
                    }
                }
                // Nothing is modified, so the read-only transaction is aborted rather than
                // committed.
                tr.Abort();
            }
            return k;

        }
        /// <summary>
        /// Falls back to the current space's id when the object is not an entity.
        /// </summary>
        public static ObjectId OwnerId(ObjectId m_objId)
        {
            ObjectId id = Application.DocumentManager.MdiActiveDocument.Database.CurrentSpaceId;
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                if (tr.GetObject(m_objId, OpenMode.ForRead) is Entity ent)
                {
                    id = ent.OwnerId;
                }
                tr.Abort();
            }
            return id;

        }

        /// <summary>
        /// Returns "" for any entity that is not a BlockReference: the null cast throws and the
        /// catch leaves k empty.
        /// </summary>
        public static string BlockName(ObjectId m_objId)
        {
            string k = "";
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                if (tr.GetObject(m_objId, OpenMode.ForRead) is Entity ent)
                {
                    try
                    {
                        k = (ent as BlockReference).Name;
                    }
                    catch {; }
              
                }
                tr.Abort();
            }
            return k;

        }

        public static void SetText(this ObjectId id, string str)
        {
            id.Textstring(str);
        }
        public static string GetText(this ObjectId id)
        {
            return id.Textstring(null);
        }
        /// <summary>
        /// A null str means read, any other value means write. A write commits the transaction,
        /// while a read returns the text from inside the using block without committing. A write
        /// always returns "".
        /// </summary>
        static string Textstring(this ObjectId id, string str=null)
        {
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                if (str == null)
                    return ent.Textstring();
                else ent.Textstring(str);
                tr.Commit();
            }
               
            return "";
        }

        public static void SetText(this Entity ent, string str)
        {
            ent.Textstring(str);
        }
        public static string GetText(this Entity ent)
        {
            return ent.Textstring(null);
        }
        /// <summary>
        /// The type tests must check AttributeReference and AttributeDefinition before DBText,
        /// because both derive from DBText. Read: an attribute definition yields its Tag, not its
        /// text, and any other entity type yields "".
        /// </summary>
        static string Textstring(this Entity ent,string str = null)
        {
            if (str==null)
            {
                if (ent is AttributeReference attr)
                    return attr.TextString;
                else if (ent is AttributeDefinition att)
                    return att.Tag;
                else if (ent is MText mt)
                     return mt.Text;
                else if (ent is DBText txt)
                    return txt.TextString;
            }
            else
            {
                // The entity may already be open for write. In that case the UpgradeOpen failure
                // is ignored and the assignments still run.
                try { ent.UpgradeOpen(); } catch { }
                // These are separate ifs, not else-ifs. An attribute reference or definition also
                // matches DBText, so its TextString is set as well; a definition therefore gets
                // str as both Tag and TextString.
                if (ent is AttributeReference attr)
                    attr.TextString=str;
                if (ent is AttributeDefinition att)
                    att.Tag = str;
                if (ent is MText mt)
                    mt.Contents= str;
                if (ent is DBText txt)
                    txt.TextString = str;
            }
            return "";
        }

        /// <summary>
        /// Repeats the displace-and-extend step until the line no longer meets the boundary at
        /// exactly two points. After each success the new start and end are appended to outpts, and
        /// the number of successful steps is returned.
        /// </summary>
        public static int MoveAndExtend(this Line obj, Curve BoundaryObj, Vector3d v3d, ref Point3dCollection outpts)
        {
            int k = 0;
            // Each pass moves the line by v3d again before intersecting, so the line steps across
            // the boundary one v3d at a time.
            while (obj.MoveAndExtend(BoundaryObj, v3d, Intersect.ExtendThis))
            {
                outpts.Add(obj.StartPoint);
                outpts.Add(obj.EndPoint);
                k++;
            }
            return k;
        }

        public static bool MoveAndExtend(this Line obj,  Curve BoundaryObj,  Vector3d v3d,  Intersect intersect = Intersect.ExtendThis)
        {
            // A near-zero vector skips the transform, so the call only re-fits the line in place.
            if (v3d.Length > 1E-10)
            {
                obj.TransformBy(Matrix3d.Displacement(v3d));
            }
            return obj.MoveAndExtend( BoundaryObj,  intersect);
        }
        /// <summary>
        /// Intersects the line, extended as the intersect mode allows, with the boundary. Only when
        /// there are exactly two hits does the line become the segment between them.
        /// </summary>
        public static bool MoveAndExtend(this Line obj, Curve BoundaryObj, Intersect intersect = Intersect.ExtendThis)
        {
            
                Point3dCollection pts = new Point3dCollection();
                obj.IntersectWith(BoundaryObj, intersect, pts, IntPtr.Zero, IntPtr.Zero);
                if (pts.Count == 2)
                {
                Vector2d cur1 = new Vector2d(pts[1].X - pts[0].X, pts[1].Y - pts[0].Y);
                    Vector2d cur2 = new Vector2d(obj.EndPoint.X - obj.StartPoint.X, obj.EndPoint.Y - obj.StartPoint.Y);

                // The positive dot product keeps the line's direction. Example: a line from (0,0)
                // to (10,0) with hits (5,0) and (-3,0) gives cur1 (-8,0) and cur2 (10,0). The dot
                // product is -80, so the start becomes (-3,0) and the end (5,0).
                if (((cur1.X * cur2.X) + (cur1.Y * cur2.Y)) > 0)
                    {
                        obj.StartPoint = pts[0];
                        obj.EndPoint = pts[1];
                    }
                    else
                    {
                        obj.StartPoint = pts[1];
                        obj.EndPoint = pts[0];
                    }
                return true;
                }
            return false;
        }

        /// <summary>
        /// Transforms the polyline, then, when there are two or more hits with the boundary,
        /// replaces its first and last vertex. Each one takes the intersection point that
        /// NearestPoint picks for the current start or end. The transform stays in place even when
        /// the method returns false.
        /// </summary>
        public static bool MoveAndExtend(Polyline obj, Curve BoundaryObj, Matrix3d m3d, Intersect intersect = Intersect.ExtendThis)
        {
            obj.TransformBy(m3d);
            Point3dCollection pts = new Point3dCollection();
            obj.IntersectWith(BoundaryObj, intersect, pts, IntPtr.Zero, IntPtr.Zero);
            Point3dCollection pts1 = Coords.Get(obj);
            if (pts.Count >= 2)
            {
                pts1[0] = obj.StartPoint.NearestPoint(pts);
                pts1[pts1.Count - 1] = obj.EndPoint.NearestPoint(pts);
                 obj.Set(pts1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like the Line overload on any Curve, but it accepts two or more intersections and
        /// uses only the first two to set the end points.
        /// </summary>
        public static bool Trim(Curve obj, Curve BoundaryObj, Intersect intersect = Intersect.ExtendThis)
        {
   
            Point3dCollection pts = new Point3dCollection();
            obj.IntersectWith(BoundaryObj, intersect, pts, IntPtr.Zero, IntPtr.Zero);
            if (pts.Count >= 2)
            {
             Vector2d cur1 = new Vector2d(pts[1].X - pts[0].X, pts[1].Y - pts[0].Y);
             Vector2d cur2 = new Vector2d(obj.EndPoint.X - obj.StartPoint.X, obj.EndPoint.Y - obj.StartPoint.Y);
             if (((cur1.X * cur2.X) + (cur1.Y * cur2.Y)) > 0)
                    {
                        obj.StartPoint = pts[0];
                        obj.EndPoint = pts[1];
                    }
                    else
                    {
                        obj.StartPoint = pts[1];
                        obj.EndPoint = pts[0];
                    }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Gives the X span of the entity's bounds. It returns the fallback value when the entity
        /// is null or has no bounds.
        /// </summary>
        public static double ExtendWidth(Entity e,double value=0)
        {
            double k = value;
            if (e != null)
            {
                if (e.Bounds.HasValue)
                {
                    k = (e.Bounds.Value.MaxPoint.X - e.Bounds.Value.MinPoint.X);
                }
            }
            return k;
        }
        public static double ExtendHeight(Entity e, double value = 0)
        {
            double k = value;
            if (e != null)
            {
                if (e.Bounds.HasValue)
                {
                    k = (e.Bounds.Value.MaxPoint.Y - e.Bounds.Value.MinPoint.Y);
                }
            }
            return k;
        }
        /// <summary>
        /// Starts from the height of the bounds, or the fallback value. For text, attribute
        /// definitions and attribute references, the entity's own Height property replaces it.
        /// </summary>
        public static double TextHeight(this Entity e, double value = 0)
        {
            double k = value;
            if (e != null)
            {
                if (e.Bounds.HasValue)
                {
                    k =  (e.Bounds.Value.MaxPoint.Y - e.Bounds.Value.MinPoint.Y);
                }
            }
            if (e is DBText dbt)
                k= dbt.Height;
            else if (e is MText mt)
                k = mt.Height;
            else if (e is AttributeDefinition attd)
                k = attd.Height;
            else if (e is AttributeReference attr)
                k = attr.Height;

            return k;
         }

    }
}
