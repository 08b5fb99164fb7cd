/*
 * Extension methods that move, rotate, mirror, scale and otherwise transform points, extents and
 * entities with Matrix3d values. The Transforms overloads apply a sequence of matrices in order,
 * each to the result of the one before. The collection overloads loop over their items and call
 * the single-item overload. Entities change in place through TransformBy, so a database-resident
 * entity must be open for write; points come back as new values, and Extents3d is updated through
 * its ref receiver.
 */
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
namespace lorlaVik.AutoCad
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Matrices apply first to last. Example: Displacement(1,0,0) then a 90° rotation about the
        /// origin takes (0,0,0) to (1,0,0) and then to (0,1,0); the reverse order gives (1,0,0).
        /// </summary>
        public static Point3d Transforms(this Point3d pt, IEnumerable<Matrix3d> m3ds)
        {
            var p = pt;
            foreach (var m3d in m3ds)
                p = p.TransformBy(m3d);
            return p;
        }
        /// <summary>
        /// Extents3d is a struct and TransformBy changes it in place, so the ref receiver is what
        /// lets the caller's variable see the result.
        /// </summary>
        public static void Transforms(ref this Extents3d pt, params Matrix3d[] m3ds)
        {
            foreach (var m3d in m3ds)
                pt.TransformBy(m3d);
        }
        public static void Transforms(ref this Extents3d pt, IEnumerable<Matrix3d> m3ds)
        {
            foreach (var m3d in m3ds)
                pt.TransformBy(m3d);
        }
        public static Point3d Transforms(this Point3d pt, params Matrix3d[] m3ds)
        {
            var p = pt;
            foreach (var m3d in m3ds)
                p = p.TransformBy(m3d);
            return p;
        }
        /// <summary>
        /// With no matrices the params array is empty and the entity is unchanged.
        /// </summary>
        public static void Transforms<T>(this T pt, params Matrix3d[] m3ds) where T : Entity
        {
            foreach (var m3d in m3ds)
                pt.TransformBy(m3d);
        }
        public static void Transforms<T>(this T pt, IEnumerable<Matrix3d> m3ds) where T : Entity
        {
            // A null or empty sequence leaves the entity untouched; Count() walks the sequence
            // once before the loop walks it again.
            if (m3ds == null || m3ds.Count() == 0) return;
            foreach (var m3d in m3ds)
                pt.TransformBy(m3d);
        }
        /// <summary>
        /// Each entity receives the whole matrix list through the single-entity overload. A null or
        /// empty matrix list returns before cs is enumerated.
        /// </summary>
        public static void Transforms<T>(this IEnumerable<T> cs, params Matrix3d[] m3ds) where T : Entity
        {
            if (m3ds == null || !m3ds.Any()) return;
            foreach (var c in cs)
                c.Transforms(m3ds);
        }

        public static void Transforms<T>(this IEnumerable<T> cs, IEnumerable<Matrix3d> m3ds) where T : Entity
        {
            if (m3ds == null || !m3ds.Any()) return;
            foreach (var c in cs)
                c.Transforms(m3ds);
        }
        public static void Move<T>(this IEnumerable<T> cs, Vector3d v3d) where T : Entity
        {
            foreach (var c in cs)
            {
                var ent = c as Entity;
                if (ent != null)
                    ent.Move(v3d);
            }
        }
        /// <summary>
        /// angle is in radians, about an axis parallel to Z through pt; a positive angle turns
        /// counterclockwise as seen from +Z.
        /// </summary>
        public static void Rotate<T>(this IEnumerable<T> cs, Point3d pt, double angle) where T : Entity
        {
            var ma = Matrix3d.Rotation(angle, Vector3d.ZAxis, pt);
            foreach (var c in cs)
            {
                var ent = c as Entity;
                if (ent != null)
                    ent.TransformBy(ma);
            }
        }
        public static void Move<T>(this IEnumerable<T> cs, double x, double y = 0, double z = 0) where T : Entity
        {
            foreach (var c in cs)
            {
                var ent = c as Entity;
                if (ent != null)
                    ent.TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
            }
        }
        /// <summary>
        /// Moves the curve from its closest point to pt onto pt, so the curve then passes through
        /// pt. With extension true the closest point may lie on the extended curve. For a line
        /// (0,0,0)-(10,0,0) and pt (15,2,0), the closest point is (15,0,0) and the move is (0,2,0).
        /// </summary>
        public static void Move(this Curve c, Point3d pt)
        {
            c.Move(c.GetClosestPointTo(pt, true), pt);  //origin=closepntTo pt
        }

        /// <summary>
        /// This overload and the other DBObject overloads ignore objects that are not entities.
        /// </summary>
        public static void Move(this DBObject d, double x, double y = 0, double z = 0)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
        }
        public static void Move(this DBObject d, Vector3d v3d)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Displacement(v3d));
        }
        /// <summary>
        /// The displacement is p2 minus p1; for example, p1 (1,1,0) and p2 (4,5,0) move the entity
        /// by (3,4,0).
        /// </summary>
        public static void Move(this DBObject d, Point3d p1, Point3d p2)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Displacement(p1.GetVectorTo(p2)));
        }
        /// <summary>
        /// Reflects through the infinite line through p1 and p2, so the two points must be distinct
        /// to define it.
        /// </summary>
        public static void Mirroring(this DBObject d, Point3d p1, Point3d p2)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Mirroring(new Line3d(p1, p2)));
        }
        public static void Rotate(this DBObject d, Point3d center, double angle)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, center));
        }

        /// <summary>
        /// Scales uniformly about center: a factor of 2 takes center+(1,0,0) to center+(2,0,0).
        /// </summary>
        public static void Scale(this DBObject d, Point3d center, double scale)
        {
            var ent = d as Entity;
            if (ent != null)
                ent.TransformBy(Matrix3d.Scaling(scale, center));
        }
        /// <summary>
        /// Lazy: nothing is transformed until the result is enumerated, and each enumeration
        /// recomputes from pts as it is at that moment.
        /// </summary>
        public static IEnumerable<Point3d> Transforms(this List<Point3d> pts, params Matrix3d[] m3ds)
        {
            foreach (var pt in pts)
                yield return pt.Transforms(m3ds);
        }
        public static IEnumerable<Point3d> Transforms(this IEnumerable<Point3d> pts, IEnumerable<Matrix3d> m3ds)
        {
            foreach (var pt in pts)
                yield return pt.Transforms(m3ds);
        }

    }
}
