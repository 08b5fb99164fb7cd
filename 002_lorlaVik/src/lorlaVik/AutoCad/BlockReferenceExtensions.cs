/*
 * Extension helpers for block references. They measure bounds from exploded pieces, read and write
 * attribute values by tag, and copy named block definitions into another DWG file. They also burst
 * blocks into loose entities, with visible attributes turned into plain text, flip rotations, and
 * resolve the definition name of dynamic blocks. Some methods start and commit their own
 * transaction on the reference's database or the working database. Others take the caller's
 * transaction and leave committing to the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using System.Windows;
using lorlaVik.IO;
using AcadApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace lorlaVik.AutoCad
{
    public static class BlockReferenceExtensions
    {

        /// <summary>
        /// Obtain real bounds of the block includes attribute(s)
        /// <br/>- not contain mtext
        /// </summary>
        /// <param name="br"></param>
        /// <returns></returns>
        public static Extents3d RealBounds(this BlockReference br)
        {
            Extents3d bound_real = new Extents3d();
            bool first = true;
            // Explode yields pieces that are not in the database, so measuring them leaves the
            // block unchanged. The first piece seeds the extents and later ones widen them. If no
            // piece qualifies, a default Extents3d is returned. The MText test compares exact
            // types.
            foreach (var x in br.Explode().Where<Entity>(x => x.Bounds.HasValue && x.GetType() != typeof(MText)))
            {
                if (first) bound_real = (Extents3d)x.Bounds; else bound_real.AddExtents(((Extents3d)x.Bounds));
                first = false;
            }
            return bound_real;
        }

        public static Extents3d RealBounds(this BlockReference br, params Type[] tps)
        {
            Extents3d bound_real = new Extents3d();
            bool first = true;
            // Each type in tps is excluded by exact type match, so subclasses of a listed type are
            // still measured.
            foreach (var x in br.Explode().Where<Entity>(x => x.Bounds.HasValue && !tps.Contains(x.GetType())))
            {
                if (first) bound_real = (Extents3d)x.Bounds; else bound_real.AddExtents(((Extents3d)x.Bounds));
                first = false;
            }
            return bound_real;
        }

        public static Dictionary<string, string> GetAttributes(this BlockReference br)
        {
            // Tags are matched without regard to case, so "Name" and "NAME" are the same key.
            var dcrt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var tr = br.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId attId in br.AttributeCollection)
                {
                    var attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;

                    // When a tag repeats, the first attribute's value is kept and later ones are
                    // ignored.
                    if (!dcrt.ContainsKey(attRef.Tag)) dcrt.Add(attRef.Tag, attRef.TextString);
                }
                tr.Commit();
            }
            return dcrt;
        }
        /// <summary>
        /// Same as the overload above, but it reads through the caller's transaction and does not
        /// commit it.
        /// </summary>
        public static Dictionary<string, string> GetAttributes(this BlockReference br, Transaction tr)
        {
            var dcrt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (ObjectId attId in br.AttributeCollection)
            {
                var attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;

                if (!dcrt.ContainsKey(attRef.Tag)) dcrt.Add(attRef.Tag, attRef.TextString);
            }
            return dcrt;
        }


        public static void SetPosibleAttribute(this ObjectIdCollection blids, string str, params string[] posibble)
        {

            // Locking the active document allows writing when the call comes from outside a
            // command context. All ids are expected to belong to the working database, because
            // that is where the transaction is started.
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId blid in blids)
                    {
                        // The ids are opened with erased objects refused and locked layers forced
                        // open. Ids that are not block references are skipped.
                        var blkRef = tr.GetObject(blid, OpenMode.ForWrite, false, true) as BlockReference;

                        if (blkRef != null)
                        {
                            foreach (ObjectId attId in blkRef.AttributeCollection)
                            {
                                var attRef = tr.GetObject(attId, OpenMode.ForWrite, false, true) as AttributeReference;
                                var TAG = attRef.Tag.ToUpper();
                                // Comparison is in upper case against every entry of posibble.
                                // With posibble {"name", "Title"}, a tag "TITLE" matches and
                                // receives str.
                                if (posibble.Any(x => x.ToUpper() == TAG))
                                {
                                    attRef.TextString = str;
                                }
                            }


                        }
                    }

                    // One commit covers all references, so the changes are written together.
                    tr.Commit();
                }
            }
        }


        #region Insert Blk

        public static void CloneBlock(string targetDWGPath,
                                      params string[] blks)
        {

            var db = HostApplicationServices.WorkingDatabase;
            var ids = new ObjectIdCollection();
            var layids = new ObjectIdCollection();
            var lays = new List<string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                var bt = (BlockTable)(db.BlockTableId.GetObject(OpenMode.ForRead));
                // Only names that exist in the working block table and are not erased are
                // collected for cloning. Other names are skipped silently.
                foreach (var blk in blks)
                {
                    if (bt.Has(blk))
                    {
                        if (!bt[blk].IsErased)
                        {
                            lays.Add(blk);
                            ids.Add(bt[blk]);


                            var btc = (BlockTableRecord)(tr.GetObject(bt[blk], OpenMode.ForRead));
                            foreach (var item in btc)
                            {
                                var ent = tr.GetObject(item, OpenMode.ForRead) as Entity;
                                if (ent != null) layids.Add(ent.LayerId);
                            }
                        }
                    }
                }

                tr.Commit();
            }

            // Cloning happens only when at least one definition was found, the target exists, and
            // Files.IsFileLocked reports it free. In any other case, including no matching names
            // or a missing file, the same message box is shown.
            if (ids.Count > 0 && System.IO.File.Exists(targetDWGPath) && !lorlaVik.IO.Files.IsFileLocked(targetDWGPath))
            {
                using (Database destdb = new Database(true, true))
                {
                    // read existing file
                    destdb.ReadDwgFile(targetDWGPath, System.IO.FileShare.ReadWrite, true, "");
                    using (Transaction tr = db.TransactionManager.StartTransaction())

                    {
                        // wblockclone from source to target
                        IdMapping acmap = new IdMapping();
#pragma warning disable CS0618 // Type or member is obsolete
                        // Replace overwrites definitions of the same name that already exist in
                        // the target drawing.
                        db.WblockCloneObjects(ids, destdb.BlockTableId, acmap, DuplicateRecordCloning.Replace, false);
#pragma warning restore CS0618 // Type or member is obsolete
                        tr.Commit();
                    }
                    // The target is saved back to its own path in the format given by
                    // CadHost.CurrentDwgVersion.
                    destdb.SaveAs(targetDWGPath, MIVELIA.CadHost.CadHost.CurrentDwgVersion);

                    destdb.CloseInput(true);
                    lorlaVik.AutoCad.EDs.WriteLine("Block(s):" + string.Join(", ", blks) + "\nwas saved:\n" + targetDWGPath);
                }
            }
            else
            {
                // No clone is done on this branch.
                MessageBox.Show("File is currently using:\n" + targetDWGPath);
            }
        }

        #endregion


        #region Set Rotate
        /// <summary>
        /// Burst Block Reference
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DBObjectCollection Burst(this ObjectId id)
        {
            DBObjectCollection objs = new DBObjectCollection();

            using (Transaction trans = id.Database.TransactionManager.StartTransaction())
            {

                // If the id is not a block reference, the empty collection is returned. The burst
                // pieces are returned without being added to any database.
                if (trans.GetObject(id, OpenMode.ForRead) is BlockReference br)
                {
                    objs = br.Burst();
                }
                trans.Commit();
            }

            return objs;
        }

        public static ObjectIdCollection Burst(this ObjectIdCollection ids)
        {
            ObjectIdCollection gens = new ObjectIdCollection();

            var db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Current space of the working database receives every burst result, so the ids
                // are expected to be block references in that database.
                BlockTableRecord btr
                    = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false, true)
                    as BlockTableRecord;

                foreach (ObjectId id in ids)
                {
                    if (trans.GetObject(id, OpenMode.ForRead)
                        is BlockReference br)
                    {
                        var gen = br.Burst(trans, btr);
                        // Only references that produced ids add to gens. The originals are erased
                        // inside Burst(tr, btr).
                        if (gen.Count > 0) gens.Add(gen);
                    }
                }

                trans.Commit();
            }

            return gens;
        }






        /// <summary>
        /// With the caller's transaction, the burst pieces are written to btr through ToDatabase
        /// and then the source reference is erased. Null input gives an empty collection.
        /// </summary>
        public static ObjectIdCollection Burst(this BlockReference br, Transaction tr, BlockTableRecord btr)
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            if (br == null)
                return ids;

            // The source reference stays until its pieces have been added, and it is erased only
            // after that.
            ids = br.Burst().ToDatabase(tr, btr, -1);
            if (!br.IsWriteEnabled) br.UpgradeOpen();
            br.Erase();
            return ids;
        }

        /// <summary>
        /// Same steps as the overload above, but it returns the burst objects and not their ids.
        /// </summary>
        public static DBObjectCollection BurstDBS(this BlockReference br, Transaction tr, BlockTableRecord btr)
        {
            if (br == null)
                return new DBObjectCollection();

            var objs = br.Burst();
            objs.ToDatabase(tr, btr, -1);
            if (!br.IsWriteEnabled) br.UpgradeOpen();
            br.Erase();
            return objs;
        }

        public static DBObjectCollection Burst(this BlockReference br)
        {
            DBObjectCollection objs = new DBObjectCollection();

            if (br == null)
                return objs;

            DBObjectCollection objsB = new DBObjectCollection();

            // The reference is changed during the burst (inverse transform and back), so it must
            // be writable. Any failure to make it writable is caught below.
            using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                //Unrotate the block
                Matrix3d trsform = br.BlockTransform;
                // This flag records whether the unrotate succeeded, so the transform is reversed
                // only if it was applied.
                var sucessfullyXfm = false;
                try
                {
                    if (!br.IsWriteEnabled) br.UpgradeOpen();
                    // Applying the inverse puts the reference in its definition's own frame, so
                    // attribute text and exploded geometry are built in one shared frame. If an
                    // exception occurs it is swallowed, and the pieces are then built at the
                    // current placement.
                    br.TransformBy(br.BlockTransform.Inverse());
                    sucessfullyXfm = true;
                }
                catch { }


                foreach (ObjectId id in (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead))
                {

                    // Constant attributes have no attribute reference, so visible ones are copied
                    // from the definition as DBText.
                    if (id.ObjectClass.Name == "AcDbAttributeDefinition")
                    {
                        var ad = trans.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                        if (ad.Constant && !ad.Invisible)
                        {
                            var att = new DBText();
                            ad.CopyPropertiesTo(att);
                            att.TextString = ad.TextString;
                            objsB.Add(att);
                        }
                    }
                }


                // The items may be ids or attribute objects, so both forms are handled. Each
                // visible attribute becomes a DBText carrying its properties and current value.
                foreach (var item in br.AttributeCollection)
                {
                    AttributeReference ar = null;
                    if (item is ObjectId)
                    {
                        ObjectId attId = (ObjectId)item;
                        ar = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                    }
                    else if (item is AttributeReference)
                    {
                        ar = item as AttributeReference;
                    }
                    if (ar != null && !ar.Invisible)
                    {
                        var att = new DBText();
                        ar.CopyPropertiesTo(att);
                        att.TextString = ar.TextString;
                        objsB.Add(att);
                    }
                }

                // Exploded attribute definitions are dropped because attributes were already
                // converted above. Invisible entities are dropped as well.
                foreach (Entity item in br.Explode())
                {
                    if (!(item is AttributeDefinition))
                    {
                        if (item.Visible)
                        {
                            objsB.Add(item);
                        }
                    }
                }

                //Reverse the unrotate.
                if (sucessfullyXfm)
                {
                    // All collected objects and the reference get the saved transform back, so the
                    // pieces sit where the block was.
                    objsB.TransformBy(trsform);
                    br.TransformBy(trsform);
                }
                trans.Commit();
            }

            return objsB;
        }

        public static string SetAttribute(this BlockReference br, string TAG, string def)
        {
            return lorlaVik.AutoCad.Blocks.Attribute(br, TAG, def);
        }

        public static bool ToNorth(this DBText atr)
        {
            // The rotation read here is the original value, and the return value tests that
            // original value, so true means the text was turned by π.
            var rot = atr.Rotation;

            // Only rotations strictly between the two bounds are flipped, and the flip adds π.
            if (rot > 1.5739379194484864 && rot < 4.715530573038279)
            {
                atr.Rotation = atr.Rotation + Math.PI;

            }
            // The returned test uses the stored rot, not the new rotation.
            return rot > 1.5739379194484864 && rot < 4.715530573038279;
        }

        public static bool ToNorth(this AttributeReference atr)
        {
            var rot = atr.Rotation;

            // Same rule as for DBText: in-range rotations gain π, and true is returned when a flip
            // happened.
            if (rot > 1.5739379194484864 && rot < 4.715530573038279)
            {
                atr.Rotation = atr.Rotation + Math.PI;

            }
            return rot > 1.5739379194484864 && rot < 4.715530573038279;
        }

        public static bool ToNorth(this BlockReference br)
        {
            var rot = br.Rotation;
            if (rot > 1.5739379194484864 && rot < 4.715530573038279)
            {
                // For a block reference the flip subtracts π, while the other ToNorth overloads
                // add π.
                br.Rotation = br.Rotation - Math.PI;
            }

            return rot > 1.5739379194484864 && rot < 4.715530573038279;
        }

        /// <summary>
        /// Rotate this br to North.
        /// </summary>
        /// <param name="br"></param>
        /// <param name="BlockProperties"></param>
        /// <returns></returns>
        public static bool ToNorth(this BlockReference br, string BlockProperties)
        {
            var rot = br.Rotation;

            if (rot > 1.5739379194484864 && rot < 4.715530573038279)
            {
                br.Rotation = br.Rotation + Math.PI;

            }

            return rot > 1.5739379194484864 && rot < 4.715530573038279;
        }

        #endregion


        /// <summary>
        /// The name of A block in dynamic block, not depend on last dynamic change.
        /// </summary>
        /// <param name="br"></param>
        /// <returns></returns>
        public static string REALNAME(this BlockReference br)
        {
            // Upper-cases the result of RealName, so a null reference gives an empty string.
            return br.RealName().ToUpper();
        }

        /// <summary>
        /// The name of A block in dynamic block, not depend on last dynamic change.
        /// </summary>
        /// <param name="br"></param>
        /// <returns></returns>
        public static string RealName(this BlockReference br)
        {
            var res = "";
            if (br != null)
            {
                // A dynamic block reference may point to an anonymous variant definition. Reading
                // DynamicBlockTableRecord gives the name of the dynamic block definition it was
                // made from.
                if (br.IsDynamicBlock)
                {
                    // When the reference is not in a database, the working database supplies the
                    // transaction.
                    using (Transaction trans = (br.Database ?? HostApplicationServices.WorkingDatabase).TransactionManager.StartTransaction())
                    {
                        //get dynamic block table record
                        res = ((BlockTableRecord)trans.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead)).Name;
                        trans.Commit();
                    };
                }
                else
                {
                    res = br.Name;
                }
            }

            return res;
        }
        /// <summary>
        /// The name of A block in dynamic block, not depend on last dynamic change.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string RealName(this ObjectId id)
        {

            var res = "";
            // A null id or an object that is not a block reference gives an empty string.
            if (id != ObjectId.Null)
            {
                using (Transaction trans = id.Database.TransactionManager.StartTransaction())
                {
                    var blockRef = trans.GetObject(id, OpenMode.ForRead) as BlockReference;

                    if (blockRef != null)
                    {
                        res = blockRef.RealName();
                    }
                    trans.Commit();
                };
            }

            return res;


        }


    }

}
