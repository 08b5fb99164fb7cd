/*
 * Extension helpers that move ZwCAD objects between memory and the drawing database. They append
 * new entities to the current space, open ids back into DBObjectCollections, wrap ids as selection
 * sets, clone block references with their attributes, and switch highlight and visibility. Most
 * operations come as overload pairs: one starts, commits and disposes its own transaction, and the
 * other does the same work inside a transaction the caller passes in and commits. Appending always
 * targets db.CurrentSpaceId, so new entities land in whichever space is current when the call
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.EditorInput;

using lorlaVik.AutoCad;

namespace lorlaVik.AutoCad
{
    public static partial class SS
    {
        /// <summary>
        /// Materializes the sequence once into an array, since SelectionSet.FromObjectIds takes an
        /// array.
        /// </summary>
        public static SelectionSet ToSelectionSet(this IEnumerable<ObjectId> ids)
        {
            return SelectionSet.FromObjectIds(ids.ToArray());
        }

        public static SelectionSet ToSelectionSet(this ObjectIdCollection ids)
        {
            return SelectionSet.FromObjectIds(ids.ToArray());
        }

        /// <summary>
        /// Uses the host's working database, which can differ from the active document's database
        /// that ToDBS reads from.
        /// </summary>
        public static ObjectId ToDatabase(this DBObject o, Transaction tr)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            return ToDatabase(o, tr, db);
        }

        /// <summary>
        /// Appends a single entity inside the caller's transaction and returns its new id. A
        /// non-Entity object, or any exception thrown while appending, yields ObjectId.Null. The
        /// caller must still commit tr for the entity to persist.
        /// </summary>
        public static ObjectId ToDatabase(this DBObject o, Transaction tr, Database db)
        {
            ObjectId id = ObjectId.Null;
            BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
            Entity ent = o as Entity;
            if (ent != null)
            {
                try
                {
                    id = btr.AppendEntity(ent);
                    // AddNewlyCreatedDBObject must follow AppendEntity in the same transaction so
                    // the transaction takes charge of the new object.
                    tr.AddNewlyCreatedDBObject(ent, true);
                }
                catch { }
            }
            return id;
        }

        /// <summary>
        /// Standalone form of the overload above with its own transaction. Null input returns
        /// ObjectId.Null without opening a transaction. A non-Entity returns ObjectId.Null, but the
        /// transaction is still committed.
        /// </summary>
        public static ObjectId ToDatabase(this DBObject o)
        {
            if(o == null)
            {
                return ObjectId.Null;
            }
            ObjectId id = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            using(Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                Entity ent = o as Entity;
                if (ent != null)
                {
                    try
                    {
                        id = btr.AppendEntity(ent);
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }
                    catch { }
                }

                tr.Commit();
            }
            return id;
        }

        /// <summary>
        /// Appends every entity that is not yet database-resident, and commits once for the whole
        /// batch. Non-entities and entities that already have an ObjectId are skipped. The returned
        /// collection therefore holds only the newly added ids, and its positions need not line up
        /// with the input. For example, three items of which the second is already in a database
        /// give two ids.
        /// </summary>
        public static ObjectIdCollection ToDatabase<T>(this IEnumerable<T> dbs) where T : DBObject
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            // Count() may enumerate the whole sequence once before the loop walks it again.
            if(dbs.Count() == 0)
            {
                return ids;
            }
            Database db = HostApplicationServices.WorkingDatabase;
            using(Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                foreach(T i in dbs)
                {
                    Entity ent = i as Entity;
                    if(ent == null || ent.ObjectId != ObjectId.Null)
                    {
                        continue;
                    }
                    ids.Add(btr.AppendEntity(ent));
                    tr.AddNewlyCreatedDBObject(ent, true);
                }

                tr.Commit();
            }
            return ids;
        }

        /// <summary>
        /// Opens the current space for write and delegates to the transaction-taking overload, then
        /// commits. An empty collection returns an empty result without starting a transaction.
        /// </summary>
        public static ObjectIdCollection ToDatabase(this DBObjectCollection dbs, int color = -1)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            if(dbs.Count == 0)
            {
                return ids;
            }
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                ids = ToDatabase(dbs, tr, btr, color);

                tr.Commit();
            }
            return ids;
        }

        public static ObjectIdCollection ToDatabase<T>(this List<T> dbs, Transaction tr, BlockTableRecord btr, int color = -1) where T : DBObject
        {
            return ToDatabase(dbs.ToCollection(), tr, btr, color);
        }

        public static ObjectIdCollection ToDatabase<T>(this IEnumerable<T> dbs, Transaction tr, BlockTableRecord btr, int color = -1) where T : DBObject
        {
            return ToDatabase(dbs.ToCollection(), tr, btr, color);
        }

        /// <summary>
        /// Core append loop shared by the List, IEnumerable and DBObjectCollection overloads. It
        /// applies the same skip rule for non-entities and already-added entities.
        /// </summary>
        public static ObjectIdCollection ToDatabase(this DBObjectCollection dbs, Transaction tr, BlockTableRecord btr, int color = -1)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            if (dbs.Count == 0)
            {
                return ids;
            }

            foreach(DBObject i in dbs)
            {
                Entity ent = i as Entity;
                if (ent == null || ent.ObjectId != ObjectId.Null)
                {
                    continue;
                }
                // Only values from 0 to 256 are applied as a color index, where 0 is ByBlock and
                // 256 is ByLayer. The default of -1, or anything out of range, leaves each
                // entity's color unchanged.
                if (color >= 0 && color <= 256)
                {
                    ent.ColorIndex = color;
                }
                ids.Add(btr.AppendEntity(ent));
                tr.AddNewlyCreatedDBObject(ent, true);
            }
            return ids;
        }

        public static DBObjectCollection ToDBS(this SelectionSet ss, OpenMode om = OpenMode.ForRead)
        {
            // Reads from the active document's database rather than
            // HostApplicationServices.WorkingDatabase.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            DBObjectCollection dbs = new DBObjectCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The objects are opened inside this transaction and are returned after it has
                // been committed and disposed.
                dbs = ToDBS(ss, tr, om);
                tr.Commit();
            }
            return dbs;
        }

        public static DBObjectCollection ToDBS(this SelectionSet ss, Transaction tr, OpenMode om = OpenMode.ForRead)
        {
            DBObjectCollection dbs = new DBObjectCollection();
            // Keeps selection order. Every id is opened, so the result has one object per selected
            // item.
            foreach (SelectedObject i in ss)
            {
                DBObject obj = tr.GetObject(i.ObjectId, om);
                dbs.Add(obj);
            }
            return dbs;
        }

        public static DBObjectCollection ToDBS(this ObjectIdCollection ids, OpenMode om = OpenMode.ForRead)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            DBObjectCollection dbs = new DBObjectCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                dbs = ToDBS(tr, ids, om);
                tr.Commit();
            }
            return dbs;
        }

        /// <summary>
        /// Opens each id in the given mode within tr. Non-entity objects are included as well.
        /// </summary>
        public static DBObjectCollection ToDBS(this Transaction tr, ObjectIdCollection ids, OpenMode om = OpenMode.ForRead)
        {
            DBObjectCollection dbs = new DBObjectCollection();
            foreach (ObjectId i in ids)
            {
                DBObject obj = tr.GetObject(i, om);
                dbs.Add(obj);
            }
            return dbs;
        }

        /// <summary>
        /// Same as the overload above with the arguments in the other order, so it can be called as
        /// an extension on the id collection.
        /// </summary>
        public static DBObjectCollection ToDBS(this ObjectIdCollection ids, Transaction tr, OpenMode om = OpenMode.ForRead)
        {
            return ToDBS(tr, ids, om);
        }

        /// <summary>
        /// Fills two parallel lists: dbs gets one clone per BlockReference found in ids, and atrss
        /// gets, at the same index, the clones of that block's attribute references. Ids that are
        /// not block references are skipped, so indices follow the block references found and not
        /// the input positions. Both ref arguments are replaced, not appended to. The clones are
        /// not added to any database.
        /// </summary>
        public static void CloneBlocks(ObjectIdCollection ids, ref DBObjectCollection dbs, ref List<List<AttributeReference>> atrss)
        {
            dbs = new DBObjectCollection();
            atrss = new List<List<AttributeReference>>();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId i in ids)
                {
                    BlockReference brf = tr.GetObject(i, OpenMode.ForRead) as BlockReference;
                    if (brf == null)
                    {
                        continue;
                    }
                    // Attributes are owned separately from the block reference, so they are cloned
                    // in the loop below to keep their values with the block.
                    dbs.Add(brf.Clone() as DBObject);

                    List<AttributeReference> atrs = new List<AttributeReference>();
                    foreach (ObjectId atrid in brf.AttributeCollection)
                    {
                        AttributeReference atr = tr.GetObject(atrid, OpenMode.ForRead) as AttributeReference;
                        if (atr == null)
                        {
                            continue;
                        }
                        atrs.Add(atr.Clone() as AttributeReference);
                    }
                    atrss.Add(atrs);
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// The two final GetObject arguments skip erased objects and force open entities on locked
        /// layers. With no transaction passed in, the method runs its own transaction on the id's
        /// database; otherwise it works inside tr and leaves committing to the caller.
        /// </summary>
        public static void Hightlight(this ObjectId id, Transaction tr = null)
        {
            if (tr == null)
            {
                using (Transaction trans = id.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = trans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent != null)
                    {
                        ent.Highlight();
                    }
                    trans.Commit();
                }
            }
            else
            {
                Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                if (ent != null)
                {
                    ent.Highlight();
                }
            }
        }

        public static void Hightlight(this List<ObjectId> ids)
        {
            Hightlight(ids.ToCollection());
        }

        public static void UnHighlight(this List<ObjectId> ids)
        {
            UnHighlight(ids.ToCollection());
        }

        /// <summary>
        /// Uses the first id's database for the whole batch, so all ids are expected to come from
        /// that one database. Unlike the single-id form, it only highlights entities that have
        /// bounds and are visible.
        /// </summary>
        public static void Hightlight(this ObjectIdCollection ids)
        {
            if(ids.Count == 0 || ids[0].Database == null)
            {
                return;
            }
            using (Transaction tr = ids[0].Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent != null)
                    {
                        if (ent.Bounds.HasValue && ent.Visible)
                        {
                            ent.Highlight();
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Mirror of the collection Hightlight with the same first-id database and
        /// bounds/visibility filter, calling Unhighlight instead.
        /// </summary>
        public static void UnHighlight(this ObjectIdCollection ids)
        {
            if(ids.Count == 0 || ids[0].Database == null)
            {
                return;
            }
            using(Transaction tr = ids[0].Database.TransactionManager.StartTransaction())
            {
                foreach(ObjectId id in ids)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent != null)
                    {
                        if (ent.Bounds.HasValue && ent.Visible)
                        {
                            ent.Unhighlight();
                        }
                    }
                }
                tr.Commit();
            }
        }

        public static void UnHightlight(this ObjectId id, Transaction tr = null)
        {
            if (tr == null)
            {
                using (Transaction trans = id.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = trans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent != null)
                    {
                        ent.Unhighlight();
                    }
                    trans.Commit();
                }
            }
            else
            {
                Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                if (ent != null)
                {
                    ent.Unhighlight();
                }
            }
        }

        /// <summary>
        /// The default argument false hides the entity. Erased or non-entity ids are left alone,
        /// but the transaction is still committed.
        /// </summary>
        public static void Visible(this ObjectId id, bool visible = false)
        {
            using(Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                if(ent != null && !ent.IsErased)
                {
                    ent.Visible = visible;
                    // The exact type check means only plain BlockReference objects, not derived
                    // types, carry the visibility change to their attribute references.
                    if(ent.GetType() == typeof(BlockReference))
                    {
                        foreach(ObjectId attId in (ent as BlockReference).AttributeCollection)
                        {
                            Entity att = tr.GetObject(attId, OpenMode.ForWrite, false, true) as AttributeReference;
                            att.Visible = visible;
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Erased ids are filtered here before each per-id call, and each call runs its own
        /// transaction.
        /// </summary>
        public static void Visible(this ObjectIdCollection ids, bool visible = false)
        {
            foreach(ObjectId id in ids)
            {
                if (id.IsErased)
                {
                    continue;
                }
                id.Visible(visible);
            }
        }
    }
}
