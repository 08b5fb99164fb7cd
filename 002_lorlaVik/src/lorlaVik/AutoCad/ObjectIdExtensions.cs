/*
 * Extension methods for the ZWCAD .NET API that work on ObjectId values, List<ObjectId> and
 * ObjectIdCollection. They turn hexadecimal handle strings into ids, read objects to project
 * values, filter, copy, move and mirror entities, manage group membership and the implied
 * selection, compute extents to zoom to, and erase objects. The class keeps no state of its own.
 * Each method that touches the drawing starts, commits and disposes its own transaction, except
 * the Delete overload that takes a caller's Transaction. Copying and moving use the active
 * document's database, the handle, extents and group helpers use the working database, and Select,
 * Where and Delete use the database of the first id.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;


namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Most overloads come in pairs for List or IEnumerable&lt;ObjectId&gt; and ObjectIdCollection,
    /// and the list forms usually convert with ToCollection or ToList and delegate, so a behaviour
    /// change usually belongs in the ObjectIdCollection version.
    /// </summary>
    public static class ObjectIdExtensions
    {
        /// <summary>由数据库句柄集获取ObjectId集合</summary>
        /// <param name="strs">数据库句柄集，分割符：‘,：；空格’</param>
        public static List<ObjectId> GetObjectIdCollection(
          this string strs,
          Database _db = null)
        {
            // The handle strings resolve against the given database, or the working database when
            // none is passed, so a handle from another drawing either fails to resolve or names a
            // different object.
            Database db = _db ?? HostApplicationServices.WorkingDatabase;
            List<ObjectId> objectIdCollection = new List<ObjectId>();
            // SplitDefault supplies the tokens, and each one is resolved on its own with the same
            // database.
            foreach (string _str in strs.SplitDefault())
            {
                ObjectId objectId = _str.GetObjectId(db);
                // Tokens that fail to parse or match no object come back as ObjectId.Null and are
                // dropped, so the result can be shorter than the token count and nothing reports
                // the loss.
                if (objectId != ObjectId.Null)
                    objectIdCollection.Add(objectId);
            }
            return objectIdCollection;
        }

        /// <summary>由数据库句柄字符获取ObjectId</summary>
        /// <param name="str">数据库句柄字符</param>
        public static ObjectId GetObjectId(this string str, Database _db = null)
        {
            try
            {
                // With no database passed, the method needs a running host before it reads
                // HostApplicationServices.WorkingDatabase, so it returns Null early when
                // HostApplicationServices.Current is null.
                if (_db == null)
                {
                    if (HostApplicationServices.Current == null)
                        return ObjectId.Null;
                }

                Database workingDatabase = _db ?? HostApplicationServices.WorkingDatabase;
                // An empty string and "0" are turned away before parsing, so they give Null
                // without reaching the exception path and printing a message.
                if (!(workingDatabase != null) || str == "" || str == "0")
                    return ObjectId.Null;
                // The string is read as base 16, so "2F" gives 47; text that is not hexadecimal
                // throws and lands in the catch block.
                long num1 = Convert.ToInt64(str, 16);
                // Sixteen hex digits are read as two's complement, so "FFFFFFFFFFFFFFFF" parses to
                // -1; such values and zero are rejected here.
                if (num1 <= 0L)
                    return ObjectId.Null;
                Handle handle = new Handle(num1);
                ObjectId result = new ObjectId();
                // TryGetObjectId returns false instead of throwing when the handle matches no
                // object, and that case also maps to ObjectId.Null.
                return workingDatabase.TryGetObjectId(handle, out result) ? result : ObjectId.Null;
            }
            catch (System.Exception ex)
            {
                // Any failure is printed with its message and swallowed, so a caller sees
                // ObjectId.Null whether the input was malformed or simply not found.
                EDs.Princ("GetObjectId: " + ex.Message, "");
            }
            return ObjectId.Null;
        }

        /// <summary>List转List</summary>
        public static List<Point3d> Select<T>(
          this IEnumerable<ObjectId> source,
          OpenMode om = OpenMode.ForRead)
          where T : BlockReference
        {
            // The type parameter T and the om argument are not passed on: each id is read as a
            // BlockReference through the IEnumerable overload below, and its Position is returned.
            return source.Select<BlockReference, Point3d>((Func<BlockReference, Point3d>)(x => x.Position));
        }

        /// <summary>IEnumerable<ObjectId> list=...;  list.Select<Line, Point3d>(x => x.EndPoint);</summary>
        public static List<TResult> Select<TSource, TResult>(
          this IEnumerable<ObjectId> source,
          Func<TSource, TResult> selector)
          where TSource : DBObject
        {
            // Count and ElementAt each walk the sequence, so a lazy source is enumerated more than
            // once. An empty source, or a first id with no database, gives an empty list before
            // any transaction starts.
            if (source.Count<ObjectId>() == 0 || source.ElementAt<ObjectId>(0).Database == null)
                return new List<TResult>();
            // Every id is read through the transaction of the first id's database, so all ids are
            // expected to belong to that one drawing.
            Database database = source.FirstOrDefault<ObjectId>().Database;
            List<TResult> tresultList = new List<TResult>();
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                OpenMode mode = OpenMode.ForRead;
                // ToList runs the selector while the transaction is still open. Deferred LINQ run
                // after the using block would touch objects whose transaction is already disposed.
                tresultList = SS.ToDBS<TSource>(source, transaction, mode, (Func<TSource, bool>)null).Select<TSource, TResult>(selector).ToList<TResult>();
                // The transaction only reads, and it is committed rather than aborted.
                transaction.Commit();
            }
            return tresultList;
        }

        /// <summary>IEnumerable<ObjectId> list=...;  list.Select<ObjectId, Point3d, Line>(x => x.EndPoint);</summary>
        public static List<TResult> Select<TSource, TResult>(
          this List<ObjectId> source,
          Func<TSource, TResult> selector)
          where TSource : DBObject
        {
            // The List overload checks Count and the indexer directly instead of walking the
            // sequence, then works as the IEnumerable version does.
            if (source.Count == 0 || source[0].Database == null)
                return new List<TResult>();
            Database database = source.FirstOrDefault<ObjectId>().Database;
            List<TResult> tresultList = new List<TResult>();
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                OpenMode mode = OpenMode.ForRead;
                // The null predicate passed here is the only difference from the predicate
                // overload below.
                tresultList = DBObjectCollectionExtensions.ToDBS<TSource>(source, transaction, mode, (Func<TSource, bool>)null).Select<TSource, TResult>(selector).ToList<TResult>();
                transaction.Commit();
            }
            return tresultList;
        }

        public static List<TResult> Select<TSource, TResult>(
          this IEnumerable<ObjectId> source,
          Func<TSource, bool> predicate,
          Func<TSource, TResult> selector,
          OpenMode om = OpenMode.ForRead)
          where TSource : DBObject
        {
            // The predicate overloads pass om through, so a caller can ask for OpenMode.ForWrite
            // and change objects inside the selector before the commit saves them.
            if (source.Count<ObjectId>() == 0 || source.ElementAt<ObjectId>(0).Database == null)
                return new List<TResult>();
            System.Collections.Generic.List<TResult> first = new System.Collections.Generic.List<TResult>();
            using (Transaction transaction = source.FirstOrDefault<ObjectId>().Database.TransactionManager.StartTransaction())
            {
                // Only objects that pass the predicate reach the selector, and ToList again
                // finishes inside the transaction.
                first = SS.ToDBS<TSource>(source, transaction, om, predicate).Select<TSource, TResult>(selector).ToList<TResult>();
                transaction.Commit();
            }
            return first;
        }

        public static List<TResult> Select<TSource, TResult>(
          this List<ObjectId> source,
          Func<TSource, bool> predicate,
          Func<TSource, TResult> selector,
          OpenMode om = OpenMode.ForRead)
          where TSource : DBObject
        {
            if (source.Count == 0 || source[0].Database == null)
                return new List<TResult>();
            System.Collections.Generic.List<TResult> first = new System.Collections.Generic.List<TResult>();
            using (Transaction transaction = source.FirstOrDefault<ObjectId>().Database.TransactionManager.StartTransaction())
            {
                // Same flow as the IEnumerable predicate overload, with the List check at the top.
                first = DBObjectCollectionExtensions.ToDBS<TSource>(source, transaction, om, predicate).Select<TSource, TResult>(selector).ToList<TResult>();
                transaction.Commit();
            }
            return first;
        }

        /// <summary>ObjectId中添加array，如果ObjectId中已经存在不添加重复对象</summary>
        /// <param name="ids"></param>
        /// <param name="thatiss"></param>
        public static void AddIfs(this List<ObjectId> ids, params ObjectId[] thatiss)
        {
            // Each candidate is checked against the list as it grows, so duplicates inside thatiss
            // are also dropped; Contains is a linear scan, so cost grows with both sizes.
            foreach (ObjectId that in thatiss)
            {
                // Null ids and ids of erased objects are never added; the ObjectIdCollection
                // AddIfs overloads further down check only for Null.
                if (that != ObjectId.Null && !that.IsErased && !ids.Contains(that))
                    ids.Add(that);
            }
        }

        /// <summary>ObjectId中添加array，如果ObjectId中已经存在不添加重复对象</summary>
        /// <param name="ids"></param>
        /// <param name="thatiss"></param>
        public static void AddIfs(
          this List<ObjectId> ids,
          IEnumerable<ObjectId> thatiss)
        {
            // Same rules as the params overload, for any sequence.
            foreach (ObjectId that in thatiss)
            {
                if (that != ObjectId.Null && !that.IsErased && !ids.Contains(that))
                    ids.Add(that);
            }
        }

        /// <summary>从ObjectId集合中,根据条件筛选对象</summary>
        /// <param name="ids"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static List<ObjectId> Where<T>(this List<ObjectId> ids, Func<T, bool> predicate = null) where T : Entity
        {
            // An empty input gives an empty list without a transaction; otherwise ids[0].Database
            // supplies the transaction for every id.
            List<ObjectId> objectIdList = new List<ObjectId>();
            if (ids.Count > 0)
            {
                ObjectId objectId = ids[0];
                using (Transaction transaction = objectId.Database.TransactionManager.StartTransaction())
                {
                    OpenMode mode = OpenMode.ForRead;
                    // The ObjectId of each object that passes the predicate is collected, so the
                    // result keeps only ids that match.
                    foreach (T obj in DBObjectCollectionExtensions.ToDBS<T>(ids, transaction, mode, predicate))
                        objectIdList.Add(obj.ObjectId);
                    transaction.Commit();
                }
            }
            return objectIdList;
        }

        /// <summary>从ObjectId集合中,根据条件筛选对象</summary>
        /// <param name="ids"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static List<ObjectId> Where<T>(this ObjectIdCollection ids, Func<T, bool> predicate = null) where T : Entity
        {
            // The collection is copied to a List with ToList below, and the List version does the
            // filtering.
            return Where<T>(ids.ToList(), predicate);

        }

        /// <summary>获取当前选择集中的最后一个对象.</summary>
        /// <returns></returns>
        public static ObjectId EntLast(this Editor ed)
        {
            // SelectLast asks the editor for the last entity in the drawing.
            PromptSelectionResult selectionResult = ed.SelectLast();
            // On any status other than OK, such as when there is nothing to select, the result is
            // ObjectId.Null; when OK, only the first entry of the set is used.
            return selectionResult.Status == PromptStatus.OK ? selectionResult.Value[0].ObjectId : ObjectId.Null;

        }

        /// <summary>获取当前选择集中的最后一个对象.</summary>
        /// <returns></returns>
        public static ObjectId EntLast()
        {
            // Same as the Editor overload, but takes the editor from EDs.ED().
            PromptSelectionResult selectionResult = EDs.ED().SelectLast();
            return selectionResult.Status == PromptStatus.OK ? selectionResult.Value[0].ObjectId : ObjectId.Null;
        }

        /// <summary>镜像</summary>
        /// <param name="ids"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public static List<ObjectId> Mirror(
          this List<ObjectId> ids,
          Point3d p1,
          Point3d p2)
        {
            // The line through p1 and p2 is the mirror axis, and Duplicate copies the entities, so
            // the originals stay in place. With p1 (0,0,0) and p2 (0,1,0), a point at (3,2,0)
            // lands on (-3,2,0) in the copy.
            return ids.ToCollection().Duplicate(Matrix3d.Mirroring(new Line3d(p1, p2))).ToList();
        }

        /// <summary>镜像ObjectId</summary>
        /// <param name="ids"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public static List<ObjectId> Mirror(
          this ObjectId ids,
          Point3d p1,
          Point3d p2)
        {
            // One id is wrapped in a one-item collection and mirrored the same way, so the result
            // is a list of the copy's ids.
            return ids.ToCollection().Duplicate(Matrix3d.Mirroring(new Line3d(p1, p2))).ToList();
        }

        /// <summary>copy后回车</summary>
        /// <param name="ids"></param>
        /// <param name="v"></param>
        public static List<ObjectId> CopyMove(
          this IEnumerable<ObjectId> ids,
          Vector3d v)
        {
            // The vector is split into its components and goes through the x, y, z overload, which
            // builds it again as a Vector3d.
            return ids.ToCollection().CopyMove(v.X, v.Y, v.Z).ToList();
        }

        public static List<ObjectId> CopyMove(
          this IEnumerable<ObjectId> ids,
          double x = 0.0,
          double y = 0.0,
          double z = 0.0)
        {
            // With every offset left at its default of 0 the copies sit exactly on top of the
            // originals.
            return ids.ToCollection().CopyMove(x, y, z).ToList();
        }

        /// <summary>CopyMove</summary>
        /// <param name="ids"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public static ObjectIdCollection CopyMove(
          this ObjectIdCollection ids,
          double x = 0.0,
          double y = 0.0,
          double z = 0.0)
        {
            // CopyMove(10, 0, 0) builds the vector (10,0,0) and asks Duplicate for copies moved 10
            // units along X.
            return ids.CopyMove(new Vector3d(x, y, z));
        }

        /// <summary>CopyMove</summary>
        /// <param name="ids"></param>
        /// <param name="v3d"></param>
        public static ObjectIdCollection CopyMove(
          this ObjectIdCollection ids,
          Vector3d v3d)
        {
            // A displacement matrix shifts each copy by v3d and leaves its orientation and size
            // unchanged.
            return ids.Duplicate(Matrix3d.Displacement(v3d));
        }

        /// <summary>
        /// Duplicate is what CopyMove and Mirror build on: it deep-clones the ids and applies m3d
        /// to each top-level clone.
        /// </summary>
        public static ObjectIdCollection Duplicate(this ObjectIdCollection ids, Matrix3d m3d)
        {
            ObjectIdCollection collection = new ObjectIdCollection();
            // A null or empty collection, or a first id with no database, gives an empty
            // collection without opening a transaction.
            if ((ids == null) || (ids.Count == 0) || (ids[0].Database == null))
                return collection;
            // The clones always go into the active document's database and its current space,
            // whatever database the ids come from.
            Database doc = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = doc.TransactionManager.StartTransaction())
            {
                IdMapping idMapping = new IdMapping();
                // With deferTranslation false the clone's references are translated during this
                // call, so the mapping is complete when the loop reads it.
                doc.DeepCloneObjects(ids, doc.CurrentSpaceId, idMapping, false);
                foreach (IdPair idPair in idMapping)
                {

                    // The mapping also holds objects cloned along with the requested ones. Only
                    // primary pairs that were cloned are transformed and returned, so the result
                    // holds one new id for each requested object.
                    if (idPair.IsPrimary && idPair.IsCloned)
                    {
                        ((Entity)transaction.GetObject(idPair.Value, OpenMode.ForWrite, false)).TransformBy(m3d);
                        // Each clone is cast to Entity before TransformBy, so the ids must be
                        // entities.
                        collection.Add(idPair.Value);
                    }
                }
                transaction.Commit();
            }
            return collection;
        }

        /// <summary>
        /// Unlike CopyMove, Move changes the entities themselves; the same offsets go through a
        /// displacement matrix.
        /// </summary>
        public static void Move(
          this IEnumerable<ObjectId> ids,
          double x = 0.0,
          double y = 0.0,
          double z = 0.0)
        {
            // The sequence is copied into an ObjectIdCollection so the collection TransformBy does
            // the work.
            ids.ToCollection().TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
        }

        /// <summary>Move</summary>
        /// <param name="ids"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public static void Move(
          this ObjectIdCollection ids,
          double x = 0.0,
          double y = 0.0,
          double z = 0.0)
        {
            // Move(0, 5) shifts every entity 5 units along Y in place.
            ids.TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
        }

        /// <summary>TransformBy</summary>
        /// <param name="ids"></param>
        /// <param name="m3d"></param>
        public static void TransformBy(this IEnumerable<ObjectId> ids, Matrix3d m3d)
        {
            // Converts and delegates so both collection kinds share one transform path.
            ids.ToCollection().TransformBy(m3d);
        }

        /// <summary>TransformBy</summary>
        /// <param name="ids"></param>
        /// <param name="m3d"></param>
        public static void TransformBy(this ObjectIdCollection ids, Matrix3d m3d)
        {
            // The transaction comes from the active document's database, so the ids must belong to
            // the drawing on screen.
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    // Null and erased ids are skipped. The fourth GetObject argument is true, so
                    // entities on locked layers are still opened for write and transformed.
                    if (!(id == ObjectId.Null) && !id.IsErased)
                        ((Entity)transaction.GetObject(id, OpenMode.ForWrite, false, true)).TransformBy(m3d);
                }
                transaction.Commit();
            }
        }

        /// <summary>Duplicate</summary>
        /// <param name="ids"></param>
        /// <param name="m3d"></param>
        public static ObjectIdCollection Duplicate(this ObjectId ids, Matrix3d m3d)
        {
            // One id is wrapped in a collection so the collection Duplicate clones and transforms
            // it.
            return ids.ToCollection().Duplicate(m3d);
        }

        /// <summary>
        /// Returns a new collection holding the ids of ids found in none of thatids, in their
        /// original order; ids itself is not changed.
        /// </summary>
        public static ObjectIdCollection Remove(
          this ObjectIdCollection ids,
          params ObjectIdCollection[] thatids)
        {
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            // Each id is tested against every collection in thatids; with no collections passed,
            // every id is kept.
            objectIdCollection.Add(((IEnumerable<ObjectId>)((IEnumerable<ObjectId>)ids.ToArray()).Where<ObjectId>((Func<ObjectId, bool>)(x => !((IEnumerable<ObjectIdCollection>)thatids).Any<ObjectIdCollection>((Func<ObjectIdCollection, bool>)(x1 => x1.Contains(x)))))).ToArray<ObjectId>());
            return objectIdCollection;
        }

        /// <summary>TransformBy</summary>
        /// <param name="ids"></param>
        /// <param name="m3d"></param>
        private static void TransformBy1(this ObjectIdCollection ids, Matrix3d m3d)
        {
            // A null or empty collection returns at once, before any transaction starts.
            if (ids == null || ids.Count == 0)
                return;
            // Unlike the public TransformBy, this one uses the working database and skips nothing
            // up front.
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    // Each id is handled in its own try, so an id that cannot be opened, or a
                    // non-entity where the as cast gives null, is skipped and the rest are still
                    // transformed.
                    try
                    {
                        (transaction.GetObject(id, OpenMode.ForWrite, false, true) as Entity).TransformBy(m3d);
                    }
                    catch
                    {
                    }
                }
                // Whatever was transformed before a failure is kept, because the commit still
                // runs.
                transaction.Commit();
            }
        }

        /// <summary>ObjectId中添加array，如果ObjectId中已经存在不添加重复对象</summary>
        /// <param name="ids"></param>
        /// <param name="id2"></param>
        public static void AddIfs(this ObjectIdCollection ids, IEnumerable<ObjectId> id2)
        {
            // Null ids and ids already in the collection are skipped, but erased ids are not.
            foreach (ObjectId objectId in id2)
            {
                if (objectId != ObjectId.Null && !ids.Contains(objectId))
                    ids.Add(objectId);
            }
        }

        /// <summary>ObjectId中添加array，如果ObjectId中已经存在不添加重复对象</summary>
        /// <param name="ids"></param>
        /// <param name="id2"></param>
        public static void AddIfs(this ObjectIdCollection ids, params ObjectId[] id2)
        {
            // The params form applies the same Null and duplicate rules one id at a time.
            foreach (ObjectId objectId in id2)
            {
                if (objectId != ObjectId.Null && !ids.Contains(objectId))
                    ids.Add(objectId);
            }
        }

        /// <summary>ObjectId中添加array，如果ObjectId中已经存在不添加重复对象</summary>
        /// <param name="ids"></param>
        /// <param name="id"></param>
        public static void AddIfs(this ObjectIdCollection ids, ObjectId id)
        {
            // A single id is added only when it is not Null and not already present.
            if (!(id != ObjectId.Null) || ids.Contains(id))
                return;
            ids.Add(id);
        }

        /// <summary>邀请成为组员</summary>
        /// <param name="objectid"></param>
        /// <param name="d"></param>
        public static void InviteToGroup(this ObjectId objectid, DBObject d)
        {
            // Groups.GroupId is asked for the group of objectid, and the new member joins that
            // group.
            ObjectId gid = Groups.GroupId(objectid);
            // When objectid has no group, or d is null, nothing changes.
            if (gid == ObjectId.Null || d == null)
                return;
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                ObjectId id = d.ObjectId;
                // An object without an ObjectId is not yet in a database, so it goes through
                // SS.ToDatabase in the same transaction, and the id that call returns is what
                // joins the group.
                if (id == ObjectId.Null)
                    id = SS.ToDatabase(d, transaction);
                (transaction.GetObject(gid, OpenMode.ForWrite, false, true) as Group).InsertAt(0, id);
                transaction.Commit();
            }
        }

        /// <summary>加入指定组</summary>
        /// <param name="id"></param>
        /// <param name="grid"></param>
        public static void AddToGroup(this ObjectId id, ObjectId grid)
        {
            // Both the member and the group id must be set; otherwise the call does nothing.
            if (grid == ObjectId.Null || id == ObjectId.Null)
                return;
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                (transaction.GetObject(grid, OpenMode.ForWrite, false, true) as Group).InsertAt(0, id);
                transaction.Commit();
            }
        }

        /// <summary>邀请成为组员</summary>
        /// <param name="objectid"></param>
        /// <param name="id"></param>
        public static void InviteToGroup(this ObjectId objectid, ObjectId id)
        {
            // Same flow as the DBObject overload, for an id that is already in a database.
            ObjectId gid = Groups.GroupId(objectid);
            if (gid == ObjectId.Null || id == ObjectId.Null)
                return;
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                (transaction.GetObject(gid, OpenMode.ForWrite, false, true) as Group).InsertAt(0, id);
                transaction.Commit();
            }
        }

        /// <summary>邀请成为组员</summary>
        /// <param name="objectid"></param>
        /// <param name="ids"></param>
        public static void InviteToGroup(
          this ObjectId objectid,
          ObjectIdCollection ids)
        {
            // Groups.GroupId picks the target group, and an empty ids returns before a transaction
            // starts.
            ObjectId gid = Groups.GroupId(objectid);
            if (gid == ObjectId.Null || ids.Count == 0)
                return;
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                Group group = transaction.GetObject(gid, OpenMode.ForWrite, false, true) as Group;
                // Each id is inserted at index 0, so the order is reversed: ids [A, B, C] leave
                // the group starting C, B, A, followed by the former members.
                foreach (ObjectId id in ids)
                    group.InsertAt(0, id);
                transaction.Commit();
            }
        }

        /// <summary>邀请成为组员</summary>
        /// <param name="objectid"></param>
        /// <param name="ids"></param>
        public static void InviteToGroup(
          this ObjectIdCollection objectid,
          ObjectIdCollection ids)
        {
            // A null or empty collection returns without change.
            if (objectid == null || objectid.Count == 0)
                return;
            Groups.GroupId(objectid[0]);
            // Only the first id decides the target group; the rest of objectid plays no part.
            objectid[0].InviteToGroup(ids);
        }

        /// <summary>获取ObjectId集合中的最后一个</summary>
        /// <param name="ids"></param>
        public static ObjectId Last(this ObjectIdCollection ids)
        {
            // An empty collection gives index -1, which is out of range.
            return ids[ids.Count - 1];
        }

        /// <summary>修改ObjectId在ObjectIdCollection中位置</summary>
        /// <param name="ids"></param>
        /// <param name="i"></param>
        /// <param name="j"></param>
        public static void Swap(this ObjectIdCollection ids, int i, int j)
        {
            // The swap is skipped when the collection is null or either index reaches past the
            // end: with 3 items, Swap(0, 3) leaves it unchanged.
            if (ids == null || ids.Count <= Math.Max(i, j))
                return;
            // The first value is held in a temporary so the two assignments exchange the entries.
            ObjectId objectId = ids[i];
            ids[i] = ids[j];
            ids[j] = objectId;
        }

        /// <summary>添加集合类.无清空，无去重复检查</summary>
        /// <param name="ids"></param>
        /// <param name="o"></param>
        public static void Add(this ObjectIdCollection ids, IEnumerable<ObjectId> o)
        {
            // Every id is appended in order, including Null ids and duplicates.
            foreach (ObjectId id in o)
                ids.Add(id);
        }

        /// <summary>添加集合类.无清空，无去重复检查</summary>
        /// <param name="ids"></param>
        /// <param name="o"></param>
        public static void Add(this List<ObjectId> ids, ObjectIdCollection o)
        {
            // Copies each id of the collection onto the end of the list, with no filtering.
            foreach (ObjectId id in o)
                ids.Add(id);
        }

        /// <summary>无清空，无去重复检查</summary>
        public static void Add(this ObjectIdCollection ids, ObjectIdCollection o)
        {
            // Same append-all rule, from one ObjectIdCollection to another.
            foreach (ObjectId id in o)
                ids.Add(id);
        }

        /// <summary>获取剩余对象，由o中指定的源ids对象,ids中剔除o中指定对象</summary>
        /// <param name="ids"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public static ObjectIdCollection Skip(this ObjectIdCollection ids, ObjectIdCollection o)
        {
            // A new collection is returned, and both inputs stay as they were.
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            foreach (ObjectId objectId in ids)
            {
                // Contains is a linear scan of o, so the cost grows with both sizes.
                if (!o.Contains(objectId))
                    objectIdCollection.Add(objectId);
            }
            return objectIdCollection;
        }

        /// <summary>获取剩余对象，由o中指定的源ids对象,ids中剔除o中指定对象</summary>
        /// <param name="ids"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public static ObjectIdCollection Skip(this ObjectIdCollection ids, ObjectId o)
        {
            // The copy, built through ToArray, is what gets changed, so the caller's collection
            // still holds o.
            ObjectIdCollection objectIdCollection = new ObjectIdCollection(ids.ToArray());
            objectIdCollection.Remove(o);
            return objectIdCollection;
        }

        /// <summary>添加集合类.无重复检查</summary>
        /// <param name="ids"></param>
        /// <param name="dbs"></param>
        public static void Add(this ObjectIdCollection ids, DBObjectCollection dbs)
        {
            // A null or empty DBObjectCollection adds nothing.
            if (dbs == null || dbs.Count == 0)
                return;
            foreach (DBObject dbObject in dbs)
            {
                // Objects with no ObjectId are not yet in a database and are left out, so the
                // count added can be lower than dbs.Count.
                if (dbObject.ObjectId != ObjectId.Null)
                    ids.Add(dbObject.ObjectId);
            }
        }

        /// <summary>添加集合类.无重复检查</summary>
        /// <param name="ids"></param>
        /// <param name="dbs"></param>
        public static void Add(this ObjectIdCollection ids, IEnumerable<DBObject> dbs)
        {
            // The sequence is converted with ToCollection and passed to the matching Add overload.
            ids.Add(dbs.ToCollection());
        }

        /// <summary>ObjectIdCollection转数组</summary>
        public static ObjectId[] ToArray(this ObjectIdCollection ids)
        {

            // The entries are copied in order into a new array, so later changes to ids do not
            // reach the array.
            List<ObjectId> objectIdList = new List<ObjectId>();
            foreach (ObjectId id in ids)
                objectIdList.Add(id);

            return objectIdList.ToArray();
        }

        /// <summary>ObjectIdCollection转List</summary>
        public static List<ObjectId> ToList(this ObjectIdCollection ids)
        {
            // Same copy as ToArray, giving a List that LINQ and the List overloads in this class
            // can use.
            List<ObjectId> objectIdList = new List<ObjectId>();
            foreach (ObjectId id in ids)
                objectIdList.Add(id);
            return objectIdList;
        }

        /// <summary>ObjectIds转ObjectIdsCollection</summary>
        public static ObjectIdCollection ToCollection(this IEnumerable<ObjectId> ids)
        {
            // Builds a new collection in sequence order; Null and duplicate ids are kept.
            ObjectIdCollection collection1 = new ObjectIdCollection();
            foreach (ObjectId id in ids)
                collection1.Add(id);
            return collection1;
        }

        /// <summary>设置当前选择集</summary>
        /// <param name="id"></param>
        public static void SetImpiled(this ObjectId id)
        {
            Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
            // The implied selection is replaced by exactly this id, without a Null or erased
            // check.
            ObjectId[] objectIdArray = new ObjectId[1]
            {
        id
            };
            mdiActiveDocument.Editor.SetImpliedSelection(objectIdArray);
        }

        public static ObjectIdCollection ToCollection(this ObjectId id)
        {
            // One id is wrapped so the collection-based methods can take it.
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
            objectIdCollection.Add(id);
            return objectIdCollection;
        }

        /// <summary>设置当前选择集</summary>
        /// <param name="_ids"></param>
        /// <param name="regen"></param>
        public static void SetImpiled(this ObjectIdCollection _ids, bool regen = false)
        {
            // Null and erased ids are filtered out first, and only the remaining ids are selected.
            ObjectId[] array = ((IEnumerable<ObjectId>)((IEnumerable<ObjectId>)_ids.ToArray()).Where<ObjectId>((Func<ObjectId, bool>)(x => !(x == ObjectId.Null) && !x.IsErased))).ToArray<ObjectId>();
            // When nothing is left, the current selection stays as it is instead of being cleared.
            if (array.Length == 0)
                return;
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            editor.SetImpliedSelection(array);
            // A regen runs only when asked, after the selection is set.
            if (!regen)
                return;
            editor.Regen();
        }

        /// <summary>设置当前选择集</summary>
        /// <param name="_ids"></param>
        /// <param name="regen"></param>
        public static void SetImpiled(this IEnumerable<ObjectId> _ids, bool regen = false)
        {
            // The whole step is in a try, and any failure here is swallowed silently.
            try
            {
                ObjectId[] array = ((IEnumerable<ObjectId>)((IEnumerable<ObjectId>)_ids.ToArray<ObjectId>()).Where<ObjectId>((Func<ObjectId, bool>)(x => !(x == ObjectId.Null) && !x.IsErased))).ToArray<ObjectId>();
                if (array.Length == 0)
                    return;
                // This overload gets its editor from Curs.Editor, while the collection version
                // reads the active document's editor.
                Editor editor = Curs.Editor;
                editor.SetImpliedSelection(array);
                if (!regen)
                    return;
                editor.Regen();
            }
            catch
            {
            }
        }

        /// <summary>获取对话缩放范围大小</summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static Extents3d GetExtent(this ObjectIdCollection ids)
        {
            Extents3d extents3d = new Extents3d();
            // The first entity's bounds start the extents and later ones are merged in. Without
            // this flag the default Extents3d, with both corners at the origin, would be merged
            // too: one entity from (10,10) to (20,20) would give (0,0) to (20,20).
            bool hasExtents = false;
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    DBObject dbObject = transaction.GetObject(id, OpenMode.ForRead);
                    if (!(dbObject == null))
                    {
                        Entity entity = dbObject as Entity;
                        // Objects that are not entities, or entities with no bounds, are skipped.
                        // If none has bounds, the default extents with both corners at the origin
                        // are returned.
                        if (!(entity == null) && entity.Bounds.HasValue)
                        {
                            if (hasExtents)
                                extents3d.AddExtents(entity.Bounds.Value);
                            else
                                extents3d = entity.Bounds.Value;
                            hasExtents = true;
                        }
                    }
                }
                transaction.Commit();
            }
            return extents3d;
        }

        /// <summary>
        /// Same as the collection version for one id, and it also falls back to the default extents
        /// when the object has no bounds.
        /// </summary>
        public static Extents3d GetExtent(this ObjectId i)
        {
            Extents3d extents3d = new Extents3d();
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                DBObject dbObject = transaction.GetObject(i, OpenMode.ForRead);
                if (dbObject != null)
                {
                    Entity entity = dbObject as Entity;
                    if (entity != null && entity.Bounds.HasValue)
                        extents3d = entity.Bounds.Value;
                }
                transaction.Commit();
            }
            return extents3d;
        }

        private static void ZoomWin(Point3d min, Point3d max)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            // Only X and Y are kept, so the window is taken in the XY plane.
            Point2d point2d1 = new Point2d(min.X, min.Y);
            Point2d point2d2 = new Point2d(max.X, max.Y);
            ViewTableRecord viewTableRecord = new ViewTableRecord();
            // The view centres on the midpoint, and its size matches the window: min (0,0) and max
            // (100,50) give centre (50,25), width 100 and height 50.
            viewTableRecord.CenterPoint = point2d1 + (point2d2 - point2d1) / 2.0;
            viewTableRecord.Height = point2d2.Y - point2d1.Y;
            viewTableRecord.Width = point2d2.X - point2d1.X;
            editor.SetCurrentView(viewTableRecord);
        }

        public static void ZoomTo(this ObjectIdCollection ids)
        {
            // When no entity had bounds, both corners are the origin and the view gets zero width
            // and height.
            Extents3d extent = ids.GetExtent();
            ZoomWin(extent.MinPoint, extent.MaxPoint);
        }

        public static void ZoomTo(this ObjectId id)
        {
            // A single id goes through the same ZoomWin window as the collection version.
            Extents3d extent = id.GetExtent();
            ZoomWin(extent.MinPoint, extent.MaxPoint);
        }

        public static void Delete(SelectionSet ss)
        {
            // DBObjectCollectionExtensions.IDS turns the selection set into ids, and those go to
            // the Delete overloads below.
            ObjectIdExtensions.Delete(DBObjectCollectionExtensions.IDS(ss));
        }

        public static void Delete(this List<ObjectIdCollection> idss)
        {
            // Each collection is erased in its own transaction, so a failure in one does not undo
            // the others.
            foreach (ObjectIdCollection ids in idss)
                Delete(ids);
        }

        public static void Delete(this IEnumerable<ObjectId> ids)
        {
            // The sequence is copied into an ObjectIdCollection so the collection Delete does the
            // work.
            Delete(ToCollection(ids));
        }

        public static void Delete(this ObjectIdCollection ids)
        {
            // A null or empty collection returns before a transaction starts.
            if (ids == null || ids.Count < 1)
                return;
            // The transaction belongs to the first id's database, so every id must come from that
            // drawing.
            Transaction transaction = ids[0].Database.TransactionManager.StartTransaction();
            try
            {
                foreach (ObjectId id in ids)
                {
                    try
                    {
                        // Objects on locked layers are still opened for erase. Any id that fails
                        // to open or erase is skipped silently, and the others are still erased.
                        transaction.GetObject(id, OpenMode.ForWrite, false, true).Erase(true);
                    }
                    catch
                    {
                    }
                }
                // The commit keeps every erase that worked, and the finally block disposes the
                // transaction even if the commit throws.
                transaction.Commit();
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        public static void Delete(this ObjectId id)
        {
            // ObjectId.Null returns at once, because it has no database to start a transaction on.
            if (!(id != ObjectId.Null))
                return;
            using (Transaction transaction = id.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    // A failed open or erase is swallowed, and the empty transaction is still
                    // committed.
                    transaction.GetObject(id, OpenMode.ForWrite, false, true).Erase(true);
                }
                catch
                {
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// This overload works inside the caller's transaction, neither committing nor catching
        /// errors, so the caller must commit for the erase to last.
        /// </summary>
        public static void Delete(this ObjectId id, Transaction tr)
        {
            if (!(id != ObjectId.Null))
                return;
            tr.GetObject(id, OpenMode.ForWrite, false, true).Erase(true);
        }
    }
}
