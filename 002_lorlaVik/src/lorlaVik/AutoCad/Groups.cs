/*
 * Handles drawing-database groups: it copies a group's members, measures a group's extents, finds
 * the groups an entity belongs to, and creates groups from object ids or from exploded block
 * references. Both creators pick a random dictionary key and draw a new one when the key fails
 * symbol validation or is already taken. They then store the group under that key, register it
 * with the transaction, and only then insert the members. Most methods open and commit their own
 * transaction; GetGroupExtents and the BlockReference overload of ToGroup rely on a transaction
 * the caller already holds.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Exception = System.Exception;

namespace lorlaVik.AutoCad;

public static class Groups
{
    /// <summary>
    ///     グループを複製してクローンを作成
    /// </summary>
    /// <param name="objectId"></param>
    /// <returns></returns>
    public static DBObjectCollection GroupClone(this ObjectId objectId)
    {
        var dbObjects = new DBObjectCollection();
        using (var transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            // objectId must refer to a Group, because any other object makes the cast yield null
            // and the loop throw. Each member is cloned in memory without being added to the
            // database, so the caller owns the copies.
            foreach (var id in (transaction.GetObject(objectId, OpenMode.ForRead) as Group).GetAllEntityIds())
                dbObjects.Add(transaction.GetObject(id, OpenMode.ForRead).Clone() as DBObject);
            // Commit only closes this read-only transaction; nothing was modified.
            transaction.Commit();
        }

        return dbObjects;
    }

    /// <summary>
    ///     グループから範囲（extent）を得る。
    /// </summary>
    /// <param name="grp"></param>
    /// <returns></returns>
    public static Extents3d GetGroupExtents(this Group grp)
    {
        // The group's own Bounds is used when it has a value; otherwise the members' extents are
        // merged.
        if (grp.Bounds.HasValue)
            return grp.Bounds.Value;
        var result = new Extents3d();
        bool first = true;
        foreach (var id in grp.GetAllEntityIds())
        {
            // ObjectId.GetObject works through the top transaction, so the caller must have one
            // open. Every member must be an Entity for the cast to succeed.
            var entity = (Entity)id.GetObject(OpenMode.ForRead);
            if (entity.Bounds.HasValue)
            {
                // The first member with bounds seeds the box, so the default value never enters
                // the merge. Members without bounds are skipped, and if no member has bounds the
                // default Extents3d is returned.
                if (first) result = entity.GeometricExtents; else result.AddExtents(entity.GeometricExtents);
                first = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first group found among the entity's reactors, or ObjectId.Null when the entity
    /// belongs to none.
    /// </summary>
    public static ObjectId GroupId(this ObjectId objectId)
    {
        var groupIdsFromEntity = GroupIdsFromEntity(objectId);
        if (groupIdsFromEntity.Count > 0)
            return groupIdsFromEntity[0];
        return ObjectId.Null;
    }

    public static ObjectIdCollection GroupIdsFromEntity(this ObjectId objectId)
    {
        var objectIdCollections = new ObjectIdCollection();
        using (var transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            // Groups are attached to their members as persistent reactors, so scanning the
            // reactors finds the groups that hold the entity.
            foreach (ObjectId objectId2 in transaction.GetObject(objectId, OpenMode.ForRead).GetPersistentReactorIds())
            {
                var dBObject = transaction.GetObject(objectId2, OpenMode.ForRead);
                // The exact type comparison keeps only Group objects and skips every other
                // reactor.
                if (dBObject.GetType() == typeof(Group)) objectIdCollections.Add(dBObject.ObjectId);
            }

            transaction.Commit();
        }

        return objectIdCollections;
    }

    /// <summary>
    /// Only block references in ids become groups; other objects are ignored, and a reference whose
    /// explode yields nothing adds no id.
    /// </summary>
    public static ObjectIdCollection ToGroup(this ObjectIdCollection ids, string des = "")
    {
        var result = new ObjectIdCollection();
        var mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
        var database = mdiActiveDocument.Database;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            // The current space is opened for write, even on a locked layer (last argument true),
            // because it is passed to Burst to receive the exploded entities.
            var blockTableRecord =
                transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
            foreach (ObjectId id in ids)
            {
                if (transaction.GetObject(id, OpenMode.ForRead) is BlockReference br)
                {
                    var value = ToGroup(br, transaction, blockTableRecord);
                    if (value != ObjectId.Null) result.Add(value);
                }
            }

            transaction.Commit();
        }

        return result;
    }

    public static ObjectId ToGroup(this BlockReference br, Transaction tr, BlockTableRecord btr)
    {
        var result = ObjectId.Null;
        // An empty Burst result means no group is made and ObjectId.Null is returned.
        var dBObjectCollection = br.Burst(tr, btr);
        if (dBObjectCollection.Count > 0)
        {
            // The dictionary key is the block's name plus eight random characters.
            var newNamedDictName = br.RealName() + "_" + Maths.RandomString(8);
            var dBObject = (tr.GetObject(br.Database.GroupDictionaryId, OpenMode.ForRead) as DBDictionary);
            // A key that fails ValidateSymbolName (which throws) or already exists in the
            // dictionary is replaced by a freshly generated one.
            do
            {
                try
                {
                    SymbolUtilityServices.ValidateSymbolName(newNamedDictName, false);
                    if (dBObject.Contains(newNamedDictName))
                        newNamedDictName = br.RealName() + "_" + Maths.RandomString(8);
                }
                catch
                {
                    newNamedDictName = br.RealName() + "_" + Maths.RandomString(8);
                }
            } while (newNamedDictName == "");

            // The block name becomes the group's description, while the random dictionary key is
            // its name.
            var group = new Group(br.RealName(), true);
            // The dictionary was opened for read and is upgraded just before the new entry is
            // written.
            dBObject.UpgradeOpen();
            result = dBObject.SetAt(newNamedDictName, group);
            // Members are inserted only after the group is stored in the dictionary and registered
            // with the transaction, so the group is database-resident when it receives them.
            tr.AddNewlyCreatedDBObject(group, true);
            group.InsertAt(0, dBObjectCollection);
        }

        return result;
    }


    /// <summary>
    /// Collects the ids into an ObjectIdCollection and forwards to the overload below with the same
    /// description.
    /// </summary>
    public static ObjectId Group(this IEnumerable<ObjectId> iss, string discribe = "NEO")
    {
        return ObjectIdExtensions.ToCollection(iss).Group(discribe);
    }

    public static ObjectId Group(this ObjectIdCollection iss, string discribe = "NEO")
    {
        var result = ObjectId.Null;
        // An empty collection creates nothing and returns ObjectId.Null. Null ids are removed from
        // the caller's own collection in place before grouping.
        if (iss.Count > 0)
        {
            while (iss.Contains(ObjectId.Null)) iss.Remove(ObjectId.Null);
            // Keys here always start with NEO_, whatever discribe holds; discribe only becomes the
            // group's description.
            var newNamedDictName = "NEO_" + Maths.RandomString(8);
            using (var transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var dBObject = transaction.GetObject(HostApplicationServices.WorkingDatabase.GroupDictionaryId, OpenMode.ForRead) as DBDictionary;
                do
                {
                    try
                    {
                        SymbolUtilityServices.ValidateSymbolName(newNamedDictName, false);
                        if (dBObject.Contains(newNamedDictName))
                            newNamedDictName = "NEO_" + Maths.RandomString(8);
                    }
                    catch
                    {
                        newNamedDictName = "NEO_" + Maths.RandomString(8);
                    }
                } while (newNamedDictName == "");

                var group = new Group(discribe, true);
                dBObject.UpgradeOpen();
                result = dBObject.SetAt(newNamedDictName, group);
                transaction.AddNewlyCreatedDBObject(group, true);
                // Every remaining id is added as a member of the new, empty group.
                group.InsertAt(0, iss);
                transaction.Commit();
            }
        }

        return result;
    }
}
