/*
 * Extension methods for ZwCAD entities. They pick a base point for each entity type, and resolve
 * ByLayer line weight, linetype and color to the layer's values. They also build mirrored copies,
 * explode entities into new objects, and append objects to the working database's current space.
 * Every mirroring overload ends in the single-matrix Entity.DuplicateBy, which clones, transforms
 * and pairs the clone with the original; the collection overloads apply it to each element.
 * ToDatabase either opens and commits its own transaction or works inside the caller's.
 */
using lorlaVik.AutoCad;
using NetTopologySuite.Geometries;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class EntityExtensions
    {
        //
        // 摘要:
        //     判断当前的DBText对象文字是否设置了对齐
        //
        // 返回结果:
        //     是否设置了对齐
        //
        // 参数:
        //   txt:
        //     DBText对象
        public static bool HasAlignment(this DBText txt)
        {
            // Zero in both modes is plain left and baseline text; any other mode means the engine
            // positions the text from AlignmentPoint, so BasePoint reads that point instead of
            // Position.
            return txt.VerticalMode != 0 || txt.HorizontalMode != 0;
        }
        /// <summary>
        /// 获取图元的基点，与AutoCAD的基点略有不同
        /// </summary>
        public static Point3d BasePoint(this Entity ent)
        {
            // Type-specific points come first; only entities matching none of these casts fall
            // through to the bounding-box center.
            DBText dBText = ent as DBText;
            if (dBText != null)
            {
                if (!dBText.HasAlignment())
                {
                    return dBText.Position;
                }

                return dBText.AlignmentPoint;
            }

            BlockReference blockReference = ent as BlockReference;
            if (blockReference != null)
            {
                return blockReference.Position;
            }

            DBPoint dBPoint = ent as DBPoint;
            if (dBPoint != null)
            {
                return dBPoint.Position;
            }

            MText mText = ent as MText;
            if (mText != null)
            {
                return mText.Location;
            }

            AttributeReference attributeReference = ent as AttributeReference;
            if (attributeReference != null)
            {
                if (!attributeReference.HasAlignment())
                {
                    return attributeReference.Position;
                }

                return attributeReference.AlignmentPoint;
            }

            Circle circle = ent as Circle;
            if (circle != null)
            {
                return circle.Center;
            }

            Arc arc = ent as Arc;
            if (arc != null)
            {
                return arc.Center;
            }

            // Fallback for other entities, for example a line from (0,0) to (10,4) yields its
            // extents center (5,2).
            return ent.GeometryCenter();
        }

        public static ObjectId ToDatabase(this Entity e, Matrix3d m3d)
        {
            // The entity itself is transformed in place before it is added, so the caller's object
            // is changed.
            e.TransformBy(m3d);
            return SS.ToDatabase(e);
        }

        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this Entity e, Point3d p1, Point3d p2, Point3d p3, Point3d p4)
        {
            // Mirror line p1-p2 acts as the first axis and p3-p4 as the second; see the two-matrix
            // overload for how copies are built.
            return DuplicateBy(e, Matrix3d.Mirroring(new Line3d(p1, p2)), Matrix3d.Mirroring(new Line3d(p3, p4)));
        }
        /// <summary>
        ///  简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy2x(this Entity e, Point3d p1, Point3d p2)
        {
            // The second axis passes through the midpoint of p1-p2, perpendicular to it in the XY
            // plane; with p1=(0,0) and p2=(10,0), the axes are y=0 and x=5.
            return DuplicateBy(e, Matrix3d.Mirroring(new Line3d(p1, p2)), Matrix3d.Mirroring(new Line3d(p1.MidPointTo(p2), p1.MidPointTo(p2) + p1.GetVectorTo(p2).RotateBy(Math.PI / 2, Vector3d.ZAxis))));
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this Entity e, Matrix3d flipx, Matrix3d flipy)
        {
            var x = new DBObjectCollection();
            // First result is e mirrored across flipx, together with e itself.
            x.Add(e.DuplicateBy(flipx));
            // The flipy transform goes on a clone so e stays unchanged; that clone is then
            // mirrored across flipx as well.
            var y = e.Clone() as Entity;
            y.TransformBy(flipy);
            x.Add(y.DuplicateBy(flipx));
            return x;
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this Entity e, Matrix3d flipx)
        {
            var x = new DBObjectCollection();
            // Only the clone is mirrored; the original e is added as is, so the returned
            // collection holds the caller's own object.
            var f = e.Clone() as Entity;
            f.TransformBy(flipx);
            x.Add(f);
            x.Add(e);
            return x;
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this Entity e, Point3d p1, Point3d p2)
        {
            return e.DuplicateBy(Matrix3d.Mirroring(new Line3d(p1, p2)));
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this DBObjectCollection ds, Point3d p1, Point3d p2)
        {
            return ds.DuplicateBy(Matrix3d.Mirroring(new Line3d(p1, p2)));
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this DBObjectCollection ds, Matrix3d flipx)
        {
            var ss = new DBObjectCollection();

            // Each element is cast to Entity; a non-entity element throws InvalidCastException.
            foreach (Entity ent in ds)
            {
                ss.Add(ent.DuplicateBy(flipx));
            }
            return ss;
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static DBObjectCollection DuplicateBy(this DBObjectCollection ds, Matrix3d flipx, Matrix3d flipy)
        {
            var ss = new DBObjectCollection();

            foreach (Entity ent in ds)
            {
                ss.Add(ent.DuplicateBy(flipx, flipy));
            }
            return ss;
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static List<T> DuplicateBy<T>(this IEnumerable<T> ds, Point3d p1, Point3d p2) where T : Entity
        {
            return ds.DuplicateBy(Matrix3d.Mirroring(new Line3d(p1, p2)));
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static List<T> DuplicateBy<T>(this IEnumerable<T> ds, Matrix3d flipx) where T : Entity
        {
            var ss = new List<T>();

            // Each entity is mirrored separately through the single-entity overload.
            foreach (T ent in ds)
            {
                ss.Add(ent.DuplicateBy(flipx));
            }
            return ss;
        }
        /// <summary>
        /// 简单的关于Y轴翻转的实体复制
        /// </summary>
        public static List<T> DuplicateBy<T>(this IEnumerable<T> ds, Matrix3d flipx, Matrix3d flipy) where T : Entity
        {
            var ss = new List<T>();

            foreach (T ent in ds)
            {
                ss.Add(ent.DuplicateBy(flipx, flipy));
            }
            return ss;
        }
        /// <summary>
        /// 获取实体的外包矩形的中心点
        /// </summary>
        public static Point3d GeometryCenter(this Entity e)
        {
            // Bounds is nullable; .Value throws when the entity has no extents.
            return e.Bounds.Value.Center();
        }
        /// <summary>
        /// 获取实体的真实线宽，如果线宽是ByLayer，则返回所在图层的线宽，否则返回自身线宽
        /// </summary>
        public static LineWeight RealLineWeight(this Entity e)
        {
            // ByBlock is resolved to the layer's weight as well, not to the weight of the
            // containing block.
            if (e.LineWeight != LineWeight.ByLayer && e.LineWeight != LineWeight.ByBlock)
            {
                return e.LineWeight;
            }

            return e.LayerLineWeight();
        }
        public static string RealLineType(this Entity e)
        {
            // Only the ByLayer case is redirected to the layer; any other linetype name is
            // returned unchanged.
            if (e.Linetype.Any("ByLayer"))
            {
                return e.LayerLineType();
            }

            return e.Linetype;
        }
        public static int RealColorIndex(this Entity e)
        {
            // In the ACI scheme 256 means ByLayer; 0 (ByBlock) and real colors 1-255 are returned
            // as stored.
            if (e.ColorIndex != 256)
            {
                return e.ColorIndex;
            }

            return e.LayerColorIndex();
        }
        /// <summary>
        /// 分解实体，DBText除外，DBText分解后文字的对齐方式没有破坏
        /// </summary>
        public static DBObjectCollection Explode(this Entity e)
        {
            var ss = new DBObjectCollection();
            try
            {
                // A null entity yields an empty collection.
                if (e != null)
                {
                    // Simple curves and text are cloned rather than exploded, so the caller always
                    // receives new objects and text keeps its alignment.
                    if (e is Line || e is Arc || e is Circle || e is Ellipse || e is DBText)
                    {
                        ss.Add(e.Clone() as DBObject);
                    }
                    else
                    {
                        e.Explode(ss);
                    }
                }
            }
            catch (Exception x)
            {
                // On failure the message is printed and a clone is added as a fallback result.
                EDs.Princ($"Explode: "+x.Message);
                ss.Add(e.Clone() as DBObject);
            }
            
            return ss;
        }

        public static List<T> Explode<T>(this Entity e, Func<T, bool> predicate=null) where T : DBObject
        {
            // Explodes first, then filters to T through ToList; a null predicate is passed through
            // as is.
            return e.Explode().ToList(predicate);
        }
        /// <summary>
        /// 简单包装实体对象，在数据库中新增，如果传入事务则直接使用。
        /// 它需要一个空间Btr参数，
        /// </summary>
        public static ObjectId ToDatabase(this DBObject d, Transaction tr = null, BlockTableRecord btr=null, int color = -1)
        {
            // Null input returns ObjectId.Null without touching the database.
            if (d is null)
            {
                return ObjectId.Null;
            }

            ObjectId id = d.ObjectId;
            // An object that already has an id is treated as stored; it is not appended again and
            // the color argument is ignored.
            if (id != ObjectId.Null)
            {
                return id;
            }

            // With neither a transaction nor a record, the object goes into the current space
            // inside a transaction opened and committed here.
            if (tr is null && btr is null)
            {
                Database database = HostApplicationServices.WorkingDatabase;
                using (Transaction tr2 = database.TransactionManager.StartTransaction())
                {
                    // Opens the current space, model or paper, for write, forcing the open even
                    // when it is on a locked layer.
                    BlockTableRecord modelspace = tr2.GetObject(database.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
                    var e=(d as Entity);
                    // Only ACI values 0-256 are applied; the default -1 keeps the entity's color,
                    // for example color=1 sets red while 257 is ignored.
                    if (color >= 0 && color < 257) e.ColorIndex = color;
                    id = modelspace.AppendEntity(e);
                    tr2.AddNewlyCreatedDBObject(e, add: true);
                    tr2.Commit();
                }
            }
            else if (btr is null)
            {
                Database database = HostApplicationServices.WorkingDatabase;
                btr = tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
                var e = (d as Entity);
                if (color >= 0 && color < 257) e.ColorIndex = color;
                id = btr.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, add: true);
            }
            else
            {
                // With a record supplied, tr must be supplied too, and btr must already be open
                // for write in it.
                var e = (d as Entity);
                if (color >= 0 && color < 257) e.ColorIndex = color;
                id = btr.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, add: true);
            }
            return id;

        }
    }
}
