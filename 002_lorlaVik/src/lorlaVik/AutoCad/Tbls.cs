/*
 * Helpers for a ZwCAD drawing's symbol tables. They query layers, linetypes and block and other
 * table records, bring block definitions, layers and dimension styles in from external DWG files,
 * build block references with their attribute references, and write block or drawing thumbnails to
 * bitmap files. Most methods open a short transaction on the working database, or on one passed
 * in, and commit it, so they can run inside or outside a caller's transaction. External files are
 * read into a side Database through TryReadFile, which falls back to a temporary copy when the
 * file can't be read in place; callers close or dispose that database and then delete the copy.
 * Block insertion goes through InitialBlockId or the InitialBlock family, which first reuse a
 * non-erased definition already in the drawing and only otherwise clone one with
 * WblockCloneObjects.
 */
using System.Collections.Generic;
using lorlaVik.IO;

namespace lorlaVik.AutoCad
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Media.Imaging;
    using lorlaVik.AutoCad.BaseObject;
    using ZwSoft.ZwCAD.ApplicationServices;
    using ZwSoft.ZwCAD.ApplicationServices.Core;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.EditorInput;
    using ZwSoft.ZwCAD.Geometry;
    using ZwSoft.ZwCAD.Windows.Data;
    using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
    using MessageBox = System.Windows.Forms.MessageBox;

    /// <summary>
    /// Static, so every member is shared state or a free function; the extension methods here
    /// extend Entity, Database, BlockReference and Profile.
    /// </summary>
    public static class Tbls
    {
        /// <summary>
        /// Process-wide switch read by InitialBlockId. When it is true, a block that isn't already
        /// a live definition in the target drawing is not loaded from the DWG path, and
        /// ObjectId.Null comes back. Being static and public, it affects every caller that goes
        /// through InitialBlockId (NewBlock, Initial, InitialAndBurst and the two-argument
        /// InitialBlockFromFile) until it is reset.
        /// </summary>
        public static bool NotInitialBlockFromFile = false;

        /// <summary>
        /// Returns the id of block definition blockName in the active document, creating it from
        /// the whole of fileName when the name is free. An existing definition with that name is
        /// returned as it is and the file is not opened, so a newer file does not update it. On a
        /// ZwCAD runtime error the message is shown in an alert, ObjectId.Null is returned and the
        /// transaction is still committed.
        /// </summary>
        public static ObjectId InsertDWGAsBlock(string fileName, string blockName)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            ObjectId idBlk = ObjectId.Null;
            // The document lock spans both the transaction and the insert, which writes to the
            // active document's database.
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (bt.Has(blockName))
                    {
                        idBlk = bt[blockName];
                    }
                    else
                    {
                        // The side database is built without a default drawing and without a
                        // document, and the using block disposes it after the insert whether or
                        // not reading succeeded.
                        using (Database sourceDb = new Database(false, true))
                        {
                            try
                            {
                                // OpenForReadAndAllShare lets other processes keep the file open
                                // for reading and writing while it is read here.
                                sourceDb.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, "");
                                // Brings the whole source drawing in as a block definition named
                                // blockName; the id of that new definition becomes the result.
                                idBlk = db.Insert(blockName, sourceDb, false);
                                ed.WriteMessage("\nSUCCESS: " + blockName);
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception ex)
                            {
                                Application.ShowAlertDialog(ex.Message);
                            }
                        }
                    }

                    tr.Commit();
                }
            }

            return idBlk;
        }

        /// <summary>
        /// Returns the color index of the layer named layer in the working database, after passing
        /// the name through the AddLayer extension with the arguments shown and reading the
        /// returned id as a LayerTableRecord. Any exception, including one from a failed cast,
        /// leaves the default 7, so a caller can't tell a failure from a layer whose index really
        /// is 7.
        /// </summary>
        public static int LayerColorIndex(string layer)
        {
            int colorint = 7;
            try
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    var layerId = HostApplicationServices.WorkingDatabase.AddLayer(layer, true, 0, "CONTINUOUS", false);
                    colorint = (tr.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord).Color.ColorIndex;
                    tr.Commit();
                }
            }
            catch
            {
            }

            return colorint;
        }
        /// <summary>
        /// Gives the linetype name assigned to the entity's layer, not the entity's own linetype,
        /// by following the layer record's LinetypeObjectId to its LinetypeTableRecord. Any failure
        /// returns "Continuous".
        /// </summary>
        public static string LayerLineType(Entity e)
        {
            string linetype = "Continuous";
            try
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    var linid = (tr.GetObject(e.LayerId, OpenMode.ForRead) as LayerTableRecord).LinetypeObjectId;
                    linetype = (tr.GetObject(linid, OpenMode.ForRead) as LinetypeTableRecord).Name;
                    tr.Commit();
                }
            }
            catch
            {
            }

            return linetype;
        }
        /// <summary>
        /// Gives the lineweight set on the entity's layer; the entity's own lineweight is not
        /// looked at. ByLineWeightDefault comes back when the layer can't be read.
        /// </summary>
        public static LineWeight LayerLineWeight(Entity e)
        {
            LineWeight lw = LineWeight.ByLineWeightDefault;
            try
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    lw = (tr.GetObject(e.LayerId, OpenMode.ForRead) as LayerTableRecord).LineWeight;
                    tr.Commit();
                }
            }
            catch
            {
            }

            return lw;
        }
        /// <summary>
        /// Resolves the color an entity shows, as an index. It is the entity's own ACI index unless
        /// that index is 0 (ByBlock) or 256 (ByLayer), in which case the layer's index is used.
        /// Example: an entity set to ByLayer (256) on a layer with index 3 gives 3, and one with
        /// index 5 gives 5 without opening a transaction. ByBlock also resolves through the
        /// entity's own layer, not through any block reference that holds it.
        /// </summary>
        public static short ColorIndex(this Entity e)
        {
            short colorint = 7;
            try
            {
                colorint = (short)e.ColorIndex;
                // Only these two logical values need a lookup, so the transaction is opened only
                // in this branch.
                if (colorint == 0 || colorint == 256)
                {
                    using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        colorint = (tr.GetObject(e.LayerId, OpenMode.ForRead) as LayerTableRecord).Color.ColorIndex;
                        tr.Commit();
                    }
                }
            }
            catch
            {
            }

            return colorint;
        }

        /// <summary>
        /// Reads the color index of the entity's layer by its LayerId, with 7 as the fallback.
        /// Unlike ColorIndex, it ignores the entity's own color.
        /// </summary>
        public static int LayerColorIndex(this Entity e)
        {
            int colorint = 7;
            try
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    colorint = (tr.GetObject(e.LayerId, OpenMode.ForRead) as LayerTableRecord).Color.ColorIndex;
                    tr.Commit();
                }
            }
            catch
            {
            }

            return colorint;
        }

        /// <summary>
        /// Collects the ids of every locked layer in the working database. It pairs with
        /// UnLockLayers and LockLayers: take this snapshot, unlock, edit, then relock the same ids,
        /// so only the layers that were locked at the start are locked again.
        /// </summary>
        public static ObjectIdCollection LockedLayers()
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in tr.GetObject(HostApplicationServices.WorkingDatabase.LayerTableId, OpenMode.ForRead) as LayerTable)
                {
                    if ((tr.GetObject(id, OpenMode.ForRead) as LayerTableRecord).IsLocked)
                        ids.Add(id);
                }

                tr.Commit();
            }

            return ids;
        }
        /// <summary>
        /// Clears IsLocked on each listed layer in one transaction. Records are opened with
        /// openErased and forceOpenOnLockedLayer both true, and a layer that still fails to open or
        /// change is skipped silently so the others are still unlocked. An empty collection returns
        /// before any transaction starts.
        /// </summary>
        public static void UnLockLayers(ObjectIdCollection lockedlayers)
        {
            if (lockedlayers.Count == 0)
                return;
            using (var t = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in lockedlayers)
                {
                    try
                    {
                        (t.GetObject(id, OpenMode.ForWrite, true, true) as LayerTableRecord).IsLocked = false;
                    }
                    catch
                    {
                    }
                }

                t.Commit();
            }
        }
        /// <summary>
        /// Sets IsLocked on each listed layer. Erased records are not opened here, and there is no
        /// per-layer catch: one failure throws out before Commit, the transaction is disposed
        /// uncommitted, and none of the listed layers is locked.
        /// </summary>
        public static void LockLayers(ObjectIdCollection lockedlayers)
        {
            if (lockedlayers.Count == 0)
                return;
            using (var t = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in lockedlayers)
                {
                    (t.GetObject(id, OpenMode.ForWrite, false, true) as LayerTableRecord).IsLocked = true;
                }

                t.Commit();
            }
        }



        /// <summary>
        /// Reads dwgpath into db and returns the path of any temporary copy it had to use, or ""
        /// when the file was read in place. Any exception from the first read is printed; the file
        /// is then copied, overwriting, to a name from Files.GetTempFileName, and the copy is read.
        /// An exception from the copy or from the second read propagates. Callers delete the
        /// returned path when File.Exists is true for it, which it isn't for "".
        /// </summary>
        public static string TryReadFile(this Database db, string dwgpath)
        {
            string temppath = "";
            try
            {
                // FileShare.Read lets other readers keep the file open; code-page conversion is
                // allowed and an empty password is passed.
                db.ReadDwgFile(dwgpath, FileShare.Read, true, "");
            }
            catch (System.Exception ex)
            {
                EDs.Princ("TryReadFile: " + ex.Message);
                string tempfilepath = Files.GetTempFileName();
                File.Copy(dwgpath, tempfilepath, true);
                db.ReadDwgFile(tempfilepath, FileShare.Read, true, "");
                temppath = tempfilepath;
            }
            return temppath;
        }
        /// <summary>
        /// Wraps every record of the working drawing's block table in BlockProperties with no
        /// filtering, so model space, paper space layouts and anonymous blocks are all included.
        /// </summary>
        public static List<BlockProperties> GetAllBlock()
        {
            List<BlockProperties> ss = new List<BlockProperties>();

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    ss.Add(new BlockProperties(item));
                }

                tr.Commit();
            }

            return ss;
        }
        /// <summary>
        /// Filters by the two flags, and each flag selects one side rather than allowing both.
        /// skiplayout true keeps only non-layout records and false keeps only layouts;
        /// skipanonymous works the same way for anonymous records. Example: (true, true) gives
        /// ordinary named blocks, and (false, true) gives only the layout records that aren't
        /// anonymous. No combination returns both kinds together.
        /// </summary>
        public static List<BlockProperties> GetAllBlock(bool skiplayout, bool skipanonymous = true)
        {
            List<BlockProperties> ss = new List<BlockProperties>();

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    BlockTableRecord btr = tr.GetObject(item, OpenMode.ForRead) as BlockTableRecord;
                    if (skiplayout ? (!btr.IsLayout) : (btr.IsLayout))
                    {
                        if (skipanonymous ? (!btr.IsAnonymous) : (btr.IsAnonymous))
                            ss.Add(new BlockProperties(item));
                    }
                }

                tr.Commit();
            }

            return ss;
        }

        /// <summary>
        /// Uses the same flag logic as GetAllBlock(bool, bool) but returns names sorted with the
        /// default string comparer. With the defaults it lists the ordinary named block definitions
        /// alphabetically.
        /// </summary>
        public static List<string> GetBlockNames(bool skiplayout = true, bool skipanonymous = true)
        {
            List<string> ss = new List<string>();

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    BlockTableRecord btr = tr.GetObject(item, OpenMode.ForRead) as BlockTableRecord;
                    if (skiplayout ? (!btr.IsLayout) : (btr.IsLayout))
                    {
                        if (skipanonymous ? (!btr.IsAnonymous) : (btr.IsAnonymous))
                            ss.Add(btr.Name);
                    }
                }

                tr.Commit();
            }

            ss.Sort();
            return ss;
        }


        /// <summary>
        /// Lists the linetype names of the working database in table order, unsorted; records that
        /// don't cast to LinetypeTableRecord are skipped.
        /// </summary>
        public static List<string> GetLinetypeNames()
        {
            List<string> ss = new List<string>();

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in tr.GetObject(HostApplicationServices.WorkingDatabase.LinetypeTableId, OpenMode.ForRead) as LinetypeTable)
                {
                    LinetypeTableRecord btr = tr.GetObject(item, OpenMode.ForRead) as LinetypeTableRecord;
                    if (btr != null)
                        ss.Add(btr.Name);
                }

                tr.Commit();
            }

            return ss;
        }


        /// <summary>
        /// Lists the named, non-layout, non-anonymous block definitions stored in the DWG at
        /// filepath, sorted, without touching the current drawing. A missing file gives an empty
        /// list. The file is read into a side database through TryReadFile.
        /// </summary>
        public static List<string> GetAllBlock(string filepath)
        {
            List<string> ss = new List<string>();
            if (!File.Exists(filepath)) return ss;

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(filepath);
            using (var tr = sourceDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                ObjectIdCollection idsToClose = new ObjectIdCollection();
                foreach (ObjectId item in bt)
                {
                    BlockTableRecord btr = tr.GetObject(item, OpenMode.ForRead) as BlockTableRecord;
                    if (btr != null && (!btr.IsLayout && !btr.IsAnonymous))
                    {
                        ss.Add(btr.Name);
                    }
                }
                ss.Sort();
                tr.Commit();
            }

            // CloseInput(true) loads the rest of the file and closes it; it runs before the delete
            // below so that the temporary copy is no longer held open.
            sourceDb.CloseInput(true);

            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return ss;
        }
        /// <summary>
        /// Keeps the names equal to filter, ignoring case, by comparing upper-cased strings: filter
        /// "door" matches "DOOR" and "Door" but not "DOOR1". Every call reads the file again.
        /// </summary>
        public static List<string> GetAllBlock(string filepath, string filter)
        {
            return GetAllBlock(filepath).Where(x => x.ToUpper() == filter.ToUpper()).ToList();
        }
        /// <summary>
        /// Works like the filepath overload, but the file path comes from Regs.Get(keypath, kname,
        /// defaultpath) and filter is a case-insensitive substring test instead of equality. Filter
        /// "win" keeps "WINDOW_1" and "BayWindow". A missing file gives an empty list with no
        /// prompt. A call with only three strings binds to the BlockProperties overload below,
        /// because C# prefers a candidate that needs no default argument; pass filter explicitly,
        /// even as "", to get names.
        /// </summary>
        public static List<string> GetAllBlock(string keypath, string kname, string defaultpath, string filter = "")
        {
            List<string> ss = new List<string>();
            var filepath = Regs.Get(keypath, kname, defaultpath);
            if (!File.Exists(filepath)) return ss;

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(filepath);
            using (var tr = sourceDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                ObjectIdCollection idsToClose = new ObjectIdCollection();
                foreach (ObjectId item in bt)
                {
                    BlockTableRecord btr = tr.GetObject(item, OpenMode.ForRead) as BlockTableRecord;
                    if (!btr.IsLayout && !btr.IsAnonymous)
                    {
                        // Only "" turns filtering off; a null filter is not equal to "" and
                        // reaches ToUpper.
                        var addit = filter != "" ? btr.Name.ToUpper().Contains(filter.ToUpper()) : true;
                        if (addit)
                        {
                            ss.Add(btr.Name);
                        }
                    }
                }
                ss.Sort();
                tr.Commit();
            }

            sourceDb.CloseInput(true);
            sourceDb.Dispose();
            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return ss;
        }
        /// <summary>
        /// Reads the path with Regs.GetNotNull. If that file doesn't exist, the user is asked for a
        /// drawing through Vars.GetPath, and any status other than OK returns an empty list. Unlike
        /// the name overloads, this one wraps every block table record of the file, layouts and
        /// anonymous blocks included, and passes the side database to each BlockProperties.
        /// </summary>
        public static List<BlockProperties> GetAllBlock(string keypath, string kname, string defaultpath)
        {
            List<BlockProperties> ss = new List<BlockProperties>();
            var filepath = Regs.GetNotNull(keypath, kname, defaultpath);
            if (!File.Exists(filepath))
            {
                if (Vars.GetPath(keypath, kname, "", defaultpath, "Drawing (*.dwg)|*.dwg") != PromptStatus.OK)
                    return ss;
            }

            // The path is read again after the prompt so that any path saved under keypath/kname
            // during the prompt is used; if the file still isn't there, the list is empty.
            filepath = Regs.Get(keypath, kname, defaultpath);
            if (!File.Exists(filepath)) return ss;

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(filepath);
            using (var tr = sourceDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                ObjectIdCollection idsToClose = new ObjectIdCollection();
                foreach (ObjectId item in bt)
                {
                    // Each BlockProperties is built while the side database is still open; that
                    // database is disposed later in this method.
                    ss.Add(new BlockProperties(item, sourceDb));
                }
                tr.Commit();
            }

            sourceDb.CloseInput(true);
            sourceDb.Dispose();
            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return ss;
        }

        /// <summary>
        /// Gets the definition through InitialBlockId, which checks the drawing first and then
        /// filepath. Returns a new reference at the origin with default scale and rotation, or null
        /// when no definition is found. The reference isn't added to any database, and no attribute
        /// references are made.
        /// </summary>
        public static BlockReference InitialBlockFromFile(string blockName, string filepath)
        {
            var idBlk = Tbls.InitialBlockId(blockName, filepath);
            if (idBlk != ObjectId.Null)
            {
                return new BlockReference(Point3d.Origin, idBlk);
            }

            return null;
        }

        /// <summary>
        /// Loads blockName from the DWG path kept under kpath/kname and returns a reference at the
        /// origin with scale 1 and angle 0, plus the rotation offset the final overload adds, in
        /// the working database. The attribute references built for it are dropped.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, string kpath, string kname)
        {
            var atrs = new List<AttributeReference>();
            var angle = 0.0;
            var scale = 1.0;
            var p = new Point3d(0, 0, 0);
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }
        /// <summary>
        /// Delegates with the same defaults as the overload above: origin, angle 0, scale 1 and the
        /// working database.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, string kpath, string kname, string def)
        {
            var pn = Regs.Get(kpath, kname, def);
            var atrs = new List<AttributeReference>();
            var angle = 0.0;
            var scale = 1.0;
            var p = new Point3d(0, 0, 0);
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }
        /// <summary>
        /// Works like the two-name overload, but atrs is replaced by the list of attribute
        /// references built for the returned reference.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, ref List<AttributeReference> atrs, string kpath, string kname)
        {
            var angle = 0.0;
            var scale = 1.0;
            var p = new Point3d(0, 0, 0);
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }
        /// <summary>
        /// Inserts at p with angle 0 and scale 1.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, Point3d p, ref List<AttributeReference> atrs, string kpath, string kname)
        {
            var angle = 0.0;
            var scale = 1.0;
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }


        /// <summary>
        /// Adds a rotation angle in radians, the unit BlockReference.Rotation uses, to the defaults
        /// of scale 1 and the working database.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, Point3d p, ref List<AttributeReference> atrs, string kpath, string kname, double angle)
        {
            var scale = 1.0;
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }

        /// <summary>
        /// Passes indb as null, so the block is placed against the working database.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, Point3d p, ref List<AttributeReference> atrs, string kpath, string kname, double angle, double scale)
        {
            Database indb = null;
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, scale, indb);
        }
        /// <summary>
        /// Turns the single scale into a uniform Scale3d, so 2.5 becomes (2.5, 2.5, 2.5), and hands
        /// off to the Scale3d overload that does the work.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, Point3d p, ref List<AttributeReference> atrs, string kpath, string kname, double angle, double scale, Database indb)
        {
            var sc3 = new Scale3d(scale);
            return InitialBlock(blockName, p, ref atrs, kpath, kname, angle, sc3, indb);
        }
        /// <summary>
        /// Tries the files in list order and returns the first non-null reference.
        /// InitialBlockFromFile checks the drawing before any file, so a block already defined
        /// there is returned on the first try. Example: with paths [a, b, c] and the block only in
        /// b, a gives null, b gives the reference, and c is never read. Each attempt resets atrs,
        /// so it holds the attributes of the last attempt. An empty list returns null.
        /// </summary>
        public static BlockReference InitialBlockFromFiles(string blockName, Point3d p, ref List<AttributeReference> atrs, List<string> filepaths, double angle, double scale)
        {
            if (filepaths.Count == 0) return null;
            var i = 0;
            var br = InitialBlockFromFile(blockName, ref atrs, filepaths[i], p, angle, scale);
            // The bound Count - 1 keeps i + 1 inside the list; the loop stops on success or after
            // the last path.
            while (br == null && i < filepaths.Count - 1)
            {
                i++;
                br = InitialBlockFromFile(blockName, ref atrs, filepaths[i], p, angle, scale);
            }
            return br;
        }
        /// <summary>
        /// Adds one attribute reference to br for each non-constant attribute definition of the
        /// block named by br.RealName() in _db or the working database, and returns them. br must
        /// already be in a database, because the appended attributes are registered with tr;
        /// InitialAndBurst calls ToDatabase before this. An unknown block name returns an empty
        /// list and changes nothing.
        /// </summary>
        public static List<AttributeReference> Initial(this BlockReference br, Transaction tr, Database _db = null)
        {
            var db = _db ?? HostApplicationServices.WorkingDatabase;
            var atrs = new List<AttributeReference>();

            // Search runs its own committed transaction on db; only the id is taken from it.
            var blkId = Search(db, br.RealName(), TBType.Block);
            if (blkId == ObjectId.Null)
            {
                return atrs;
            }

            var blockTableRecord = tr.GetObject(blkId, OpenMode.ForRead) as BlockTableRecord;

            if (blockTableRecord != null)
            {
                //Inserindo os atributos, caso tenha?
                foreach (ObjectId attId in blockTableRecord)
                {
                    // GetObject on the id uses the top transaction. Entities that aren't attribute
                    // definitions cast to null and are skipped.
                    var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                    if (attDef != null)
                    {
                        // Constant attributes keep their value in the definition and get no
                        // reference.
                        if (!attDef.Constant)
                        {
                            //Caso o atributo não seja Preset, adicionamos a referência do mesmo na entidade  
                            AttributeReference attRef = new AttributeReference();
                            // Position, height and rotation come from the definition mapped
                            // through br.BlockTransform, so the attribute follows br's insertion
                            // point, scale and rotation.
                            attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                            // Takes the text with its field codes and replaces each "?BlockRefId"
                            // with an object-id field code built from br's OldIdPtr, so a field in
                            // the attribute can point at its own reference. Example: with an
                            // OldIdPtr of 123456, "?BlockRefId" becomes "%<\_ObjId 123456>%".
                            attRef.TextString = attRef.getTextWithFieldCodes()
                                .Replace("?BlockRefId",
                                    "%<\\_ObjId " + br.ObjectId.OldIdPtr.ToString() + ">%");
                            // The attribute gets its owner first, and then the transaction takes
                            // it as a new object.
                            br.AttributeCollection.AppendAttribute(attRef);
                            tr.AddNewlyCreatedDBObject(attRef, true);
                            atrs.Add(attRef);
                        }
                    }
                }
            }
            return atrs;
        }

        /// <summary>
        /// Builds detached attribute references for br's definition without adding them to br or to
        /// any database; each one gets the definition's default TextString. The transaction is
        /// opened on the database that owns the definition id, and the caller owns the returned
        /// objects.
        /// </summary>
        public static List<AttributeReference> Initial(this BlockReference br, Database _db = null)
        {
            var db = _db ?? HostApplicationServices.WorkingDatabase;
            var atrs = new List<AttributeReference>();

            var blkId = Search(db, br.RealName(), TBType.Block);
            if (blkId == ObjectId.Null)
            {
                return atrs;
            }

            using (var tr = blkId.Database.TransactionManager.StartTransaction())
            {
                var blockTableRecord = tr.GetObject(blkId, OpenMode.ForRead) as BlockTableRecord;
                if (blockTableRecord != null)
                {
                    foreach (ObjectId attId in blockTableRecord)
                    {
                        var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                        if (attDef != null)
                        {
                            if (!attDef.Constant)
                            {
                                AttributeReference attRef = new AttributeReference();
                                attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                // The default text is copied as a plain TextString. The
                                // "?BlockRefId" replacement done by the transaction overload isn't
                                // applied here.
                                attRef.TextString = attDef.TextString;
                                atrs.Add(attRef);
                            }
                        }
                    }
                }
                tr.Commit();
            }



            return atrs;
        }

        /// <summary>
        /// Convenience overload that drops the attribute list.
        /// </summary>
        public static BlockReference InitialBlockFromFile(string blockName, string filepath, Point3d p, double angle = 0, double scale = 1)
        {
            var atrs = new List<AttributeReference>();
            return InitialBlockFromFile(blockName, ref atrs, filepath, p, angle, scale);
        }

        /// <summary>
        /// Returns a reference to blockName at p with uniform scale and rotation angle. It uses a
        /// live definition from the working drawing if one exists and otherwise clones one from
        /// filepath. atrs is reset and then receives one detached attribute reference per
        /// non-constant attribute definition. Neither the reference nor the attributes are added to
        /// the drawing. A missing file, or a file without the block, gives null.
        /// </summary>
        public static BlockReference InitialBlockFromFile(string blockName, ref List<AttributeReference> atrs, string filepath, Point3d p, double angle = 0, double scale = 1)
        {
            atrs = new List<AttributeReference>();
            Database db = HostApplicationServices.WorkingDatabase;
            BlockReference br = null;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var id = ObjectId.Null;
                // Only a non-erased record is reused; an erased one falls through to the file so
                // the definition is cloned again.
                if (blkTbl.Has(blockName))
                {
                    var btr1 = blkTbl[blockName];
                    if (!btr1.IsErased)
                    {
                        id = blkTbl[blockName];
                        // The jump skips reading the file but still builds the reference and
                        // commits below.
                        goto has;
                    }
                }

                // Returning here leaves tr uncommitted; nothing has been written yet, so disposing
                // it loses nothing.
                if (!File.Exists(filepath)) return br;
                Database sourceDb = new Database(false, true);

                // Any temporary copy's path is kept so it can be deleted after the side database
                // is closed.
                string tempfilepath = sourceDb.TryReadFile(filepath);


                // Danh sách các Block được Clone
                using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                {
                    // Lấy BlockTable từ source database
                    BlockTable blkTbl2 = tr2.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Danh sách ObjectID cho các phần của các Block sẽ được copy
                    ObjectIdCollection ids = new ObjectIdCollection();

                    // Kiểm tra đảm bảo Block phải tồn tại
                    if (blkTbl2.Has(blockName))
                    {
                        id = blkTbl2[blockName];
                        ids.Add(id);

                        // Bước quan trọng
                        // Thực hiện Clone cấu trúc Block và các thực thể bên trong Block
                        IdMapping iMap = new IdMapping();
                        // WblockCloneObjects copies the definition and the records it depends on
                        // into db's block table. Replace overwrites a same-named record already in
                        // db, such as an erased one, and iMap records where each source id went.
                        sourceDb.WblockCloneObjects(ids, db.BlockTableId, iMap, DuplicateRecordCloning.Replace, false);
                        // From here on, id refers to the definition inside db, not in the side
                        // database.
                        id = iMap[id].Value;
                    }
                }

                sourceDb.CloseInput(true);
                sourceDb.Dispose();
                if (File.Exists(tempfilepath))
                    File.Delete(tempfilepath);
            // Both paths meet here: id is a definition in db, or it is still Null because the file
            // lacked the block.
            has:
                if (id != ObjectId.Null)
                {
                    //Inserindo um bloco do banco de dados no autocad
                    br = new BlockReference(p, id)
                    {
                        ScaleFactors = new Scale3d(scale),
                        Rotation = angle
                    };
                    //Verificamos a definição do bloco, para verificar se há atributos
                    var blockTableRecord = id.GetObject(OpenMode.ForRead) as BlockTableRecord;
                    // The definition is opened through the top transaction, tr.
                    if (blockTableRecord != null)
                    {
                        //Inserindo os atributos, caso tenha?
                        foreach (ObjectId attId in blockTableRecord)
                        {
                            var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                            if (attDef != null)
                            {
                                if (!attDef.Constant)
                                {
                                    AttributeReference attRef = new AttributeReference();
                                    // The attribute is placed through br.BlockTransform, so it
                                    // follows p, scale and angle; it stays detached and is only
                                    // collected in atrs.
                                    attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                    atrs.Add(attRef);
                                }
                            }
                        }
                    }
                }

                tr.Commit();
            }

            return br;
        }

        /// <summary>
        /// Core of the InitialBlock family. It works like InitialBlockFromFile but targets indb or
        /// the working database, and takes the source path from Regs.Get(kpath, kname, @"C:\"),
        /// prompting through Vars.GetPath when that file is missing. It also uses a full Scale3d
        /// and adds Coords.Rot0() to angle. Cancelling the prompt, or a path that still doesn't
        /// exist, returns null. The reference and its attributes are not added to the database.
        /// </summary>
        public static BlockReference InitialBlock(string blockName, Point3d p, ref List<AttributeReference> atrs, string kpath, string kname, double angle, Scale3d scale, Database indb)
        {
            atrs = new List<AttributeReference>();
            Database db = indb == null ? HostApplicationServices.WorkingDatabase : indb;
            BlockReference br = null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var id = ObjectId.Null;
                if (blkTbl.Has(blockName))
                {
                    var btr1 = blkTbl[blockName];
                    if (!btr1.IsErased)
                    {
                        id = blkTbl[blockName];
                        goto has;
                    }
                }

                // @"C:\" names a folder, and File.Exists is false for a folder, so when nothing is
                // stored under kpath/kname the prompt below runs.
                string filepath = Regs.Get(kpath, kname, @"C:\");
                if (!File.Exists(filepath))
                {
                    if (Vars.GetPath(kpath, kname, "", @"C:\", "Drawing (*.dwg)|*.dwg") != PromptStatus.OK)
                        return br;
                }

                // The path is read again so that a file chosen during the prompt is used.
                filepath = Regs.Get(kpath, kname, @"C:\");
                if (!File.Exists(filepath)) return br;

                Database sourceDb = new Database(false, true);

                string tempfilepath = sourceDb.TryReadFile(filepath);

                // Danh sách các Block được Clone
                using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                {
                    // Lấy BlockTable từ source database
                    BlockTable blkTbl2 = tr2.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Danh sách ObjectID cho các phần của các Block sẽ được copy
                    ObjectIdCollection ids = new ObjectIdCollection();

                    // Kiểm tra đảm bảo Block phải tồn tại
                    if (blkTbl2.Has(blockName))
                    {
                        id = blkTbl2[blockName];
                        ids.Add(id);

                        // Bước quan trọng
                        // Thực hiện Clone cấu trúc Block và các thực thể bên trong Block
                        IdMapping iMap = new IdMapping();
                        // Replace overwrites a same-named record in db, while InitialBlockId uses
                        // Ignore instead.
                        sourceDb.WblockCloneObjects(ids, db.BlockTableId, iMap, DuplicateRecordCloning.Replace, false);
                        id = iMap[id].Value;
                    }
                    // tr2 only read the source; committing it ends it before the side database is
                    // closed.
                    tr2.Commit();
                }

                sourceDb.CloseInput(true);
                sourceDb.Dispose();

                if (File.Exists(tempfilepath))
                    File.Delete(tempfilepath);
            has:
                if (id != ObjectId.Null)
                {
                    //Inserindo um bloco do banco de dados no autocad
                    br = new BlockReference(p, id);
                    br.ScaleFactors = scale;
                    // The angle is offset by Coords.Rot0(), so the result differs from angle
                    // whenever that offset isn't zero; the other reference builders here set
                    // Rotation straight from angle.
                    br.Rotation = angle + Coords.Rot0();
                    //Verificamos a definição do bloco, para verificar se há atributos
                    var blockTableRecord = id.GetObject(OpenMode.ForRead) as BlockTableRecord;
                    if (blockTableRecord != null)
                    {
                        //Inserindo os atributos, caso tenha?
                        foreach (ObjectId attId in blockTableRecord)
                        {
                            var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                            if (attDef != null)
                            {
                                if (!attDef.Constant)
                                {
                                    AttributeReference attRef = new AttributeReference();
                                    attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                    atrs.Add(attRef);
                                }
                            }
                        }
                    }
                }

                tr.Commit();
            }

            return br;
        }
        /// <summary>
        /// Creates a reference to blkname, from the drawing or from filepath via InitialBlockId, at
        /// pt with rotation angle. When objs holds an even number of items, at least two, the
        /// reference is added to the record from tr.GetBlockTableRecord and each name/value pair is
        /// applied with Blocks.Property. Otherwise the reference is returned without being added to
        /// any database and no property is set. Example: three items set nothing, and four items
        /// make two Property calls. A missing definition prints a message and returns null.
        /// </summary>
        public static BlockReference NewBlock(string blkname, Point3d pt, string filepath, double angle, params object[] objs)
        {
            BlockReference br = null;
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // InitialBlockId runs its own committed transaction, nested inside tr here.
                var id = Tbls.InitialBlockId(blkname, filepath);
                if (id != ObjectId.Null)
                {
                    br = new BlockReference(pt, id);
                    br.Rotation = angle;
                    if (objs.Length > 1 && objs.Length % 2 == 0)
                    {
                        // Open the Block table record Model space for write
                        var btr = tr.GetBlockTableRecord(OpenMode.ForWrite);

                        // Add the new object to the block table record and the transaction
                        br.ToDatabase(tr, btr);
                        // Steps by two: even indexes are names, cast with as so that a non-string
                        // name becomes null, and each following item is that name's value.
                        for (var i = 0; i < objs.Length; i += 2)
                        {
                            Blocks.Property(br, objs[i] as string, objs[i + 1]);
                        }
                    }
                }
                else
                {
                    EDs.WriteLine("Block: " + blkname + " was not found in " + filepath);
                }

                tr.Commit();
            }
            return br;
        }

        /// <summary>
        /// Builds the reference like NewBlock but returns what br.Burst() gives instead of the
        /// reference. With name/value pairs, the reference is added with ToDatabase, the pairs are
        /// applied, it is burst, and then its id is deleted. Without pairs, it is burst straight
        /// from the unattached reference. No attribute references are made here.
        /// </summary>
        public static DBObjectCollection Initial(string blkname, Point3d pt, string filepath, double angle, params object[] objs)
        {
            DBObjectCollection result = new DBObjectCollection();
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var id = Tbls.InitialBlockId(blkname, filepath);
                if (id != ObjectId.Null)
                {
                    BlockReference br = new BlockReference(pt, id);
                    br.Rotation = angle;
                    if (objs.Length > 1 && objs.Length % 2 == 0)
                    {
                        // The id is kept so that the temporary reference can be deleted after
                        // bursting.
                        var bid = br.ToDatabase();
                        for (var i = 0; i < objs.Length; i += 2)
                        {
                            Blocks.Property(br, objs[i] as string, objs[i + 1]);
                        }
                        result.Add(br.Burst());
                        // Burst's result is already in result when the reference's id is deleted.
                        bid.Delete();
                    }
                    else
                    {
                        result.Add(br.Burst());
                    }
                }
                else
                {
                    EDs.WriteLine("Block: " + blkname + " was not found in " + filepath);
                }

                tr.Commit();

            }
            return result;
        }

        /// <summary>
        /// Extension on Profile that builds a block, optionally applies properties to it, and
        /// bursts it, like Initial. It does all of this in one transaction that also holds the
        /// record from tr.GetBlockTableRecord(OpenMode.ForWrite, db). With name/value pairs,
        /// attributes are attached by br.Initial(tr) before the pairs are applied, and the
        /// reference is deleted after bursting. A missing definition prints a message and gives an
        /// empty collection.
        /// </summary>
        public static DBObjectCollection InitialAndBurst(this Profile p, string blkname, Point3d pt, double scale, double angle, string filepath, params object[] objs)
        {
            DBObjectCollection result = new DBObjectCollection();
            var db = HostApplicationServices.WorkingDatabase;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = tr.GetBlockTableRecord(OpenMode.ForWrite, db);
                var id = Tbls.InitialBlockId(blkname, filepath);
                if (id != ObjectId.Null)
                {
                    BlockReference br = new BlockReference(pt, id);
                    // Values at or below 0.00001, including 0 and negatives, keep the default unit
                    // scale: scale 0 or -2 gives 1, while 0.5 halves the block.
                    if (scale > 0.00001)
                        br.ScaleFactors = new Scale3d(scale);
                    // Rotation is set only when Eq reports that angle differs from 0.
                    if (!angle.Eq(0d))
                        br.Rotation = angle;
                    if (objs.Length > 1 && objs.Length % 2 == 0)
                    {
                        // Add the new object to the block table record and the transaction
                        var bid = br.ToDatabase(tr, btr);
                        // This has to follow ToDatabase: Initial appends attribute references to
                        // br and registers them with tr, which needs br to be in the database.
                        br.Initial(tr);
                        for (var i = 0; i < objs.Length; i += 2)
                        {
                            // Names go through ToString here, so non-string keys are accepted;
                            // Initial and NewBlock use as string instead.
                            Blocks.Property(br, objs[i].ToString(), objs[i + 1]);
                        }
                        result.Add(br.Burst());
                        // Removes the temporary reference once its pieces are in result.
                        bid.Delete();
                    }
                    else
                    {
                        result.Add(br.Burst());
                    }
                }
                else
                {
                    EDs.WriteLine("Block: " + blkname + " was not found in " + filepath);
                }

                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Rotation 0, so the angle isn't set.
        /// </summary>
        public static DBObjectCollection InitialAndBurst(this Profile p, string blkname, Point3d pt, double scale, string filepath, params object[] objs)
        {
            return p.InitialAndBurst(blkname, pt, scale, 0, filepath, objs);
        }

        /// <summary>
        /// Scale 1 and rotation 0 at pt.
        /// </summary>
        public static DBObjectCollection InitialAndBurst(this Profile p, string blkname, Point3d pt, string filepath, params object[] objs)
        {
            return p.InitialAndBurst(blkname, pt, 1, 0, filepath, objs);
        }

        /// <summary>
        /// Inserts at the origin with scale 1 and rotation 0.
        /// </summary>
        public static DBObjectCollection InitialAndBurst(this Profile p, string blkname, string filepath, params object[] objs)
        {
            return p.InitialAndBurst(blkname, Point3d.Origin, 1, 0, filepath, objs);
        }

        /// <summary>
        /// Copies into the working drawing the layers, dimension styles and named blocks of dwgpath
        /// that it doesn't already have by name; existing entries are left untouched. Each of the
        /// three parts is switched on by its flag and has its own try, so a failure there shows a
        /// message box and the next part still runs. Nothing happens when the file is missing. The
        /// source is read in place, without the TryReadFile copy fallback.
        /// </summary>
        public static void InitialDWG(string dwgpath, bool dimstyle = true, bool layer = true, bool block = true)
        {
            if (!File.Exists(dwgpath)) return;
            Database db = HostApplicationServices.WorkingDatabase;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                Database sourceDb = new Database(false, true);
                // A read failure here throws out of the method instead of reaching the per-part
                // handlers below.
                sourceDb.ReadDwgFile(dwgpath, FileShare.Read, true, "");
                using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                {
                    #region Layers
                    if (layer)
                    {
                        try
                        {
                            LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                            LayerTable sourceLt = tr2.GetObject(sourceDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                            // Only names absent from the drawing are collected, so Replace below
                            // never meets a duplicate from this list.
                            ObjectIdCollection layersToClone = new ObjectIdCollection();
                            foreach (ObjectId item in sourceLt)
                            {
                                LayerTableRecord ltr = tr2.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                                if (!lt.Has(ltr.Name))
                                {
                                    layersToClone.Add(item);
                                    // Each layer's outcome, copied or already there, is printed.
                                    EDs.Princ("Layer is copied: " + ltr.Name);
                                }
                                else
                                {
                                    EDs.Princ("Layer is exists: " + ltr.Name);
                                }
                                ltr.Dispose();
                            }
                            IdMapping iMap = new IdMapping();
                            sourceDb.WblockCloneObjects(layersToClone, db.LayerTableId, iMap, DuplicateRecordCloning.Replace, false);
                        }
                        catch (ZwSoft.ZwCAD.Runtime.Exception ex)
                        {
                            MessageBox.Show("Error while open file:" + dwgpath + "\n" + ex.Message);
                        }
                    }
                    #endregion

                    #region DimStyles
                    if (dimstyle)
                    {
                        //DimStyles
                        try
                        {
                            DimStyleTable dmt = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                            DimStyleTable sourceDmt = tr2.GetObject(sourceDb.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                            ObjectIdCollection dimsToClone = new ObjectIdCollection();
                            foreach (ObjectId item in sourceDmt)
                            {
                                DimStyleTableRecord dmtr = tr2.GetObject(item, OpenMode.ForRead) as DimStyleTableRecord;
                                // Existing dimension styles are skipped without a message, unlike
                                // layers.
                                if (!dmt.Has(dmtr.Name))
                                {
                                    dimsToClone.Add(item);
                                    EDs.Princ("DimStyle is copied: " + dmtr.Name);
                                }
                                dmtr.Dispose();
                            }
                            IdMapping iMap = new IdMapping();
                            sourceDb.WblockCloneObjects(dimsToClone, db.DimStyleTableId, iMap, DuplicateRecordCloning.Replace, false);
                        }
                        catch (ZwSoft.ZwCAD.Runtime.Exception ex)
                        {
                            MessageBox.Show("Error while open file:" + dwgpath + "\n" + ex.Message);
                        }
                    }
                    #endregion

                    #region Blocks

                    if (block)
                    {
                        //Blocks
                        try
                        {
                            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTable sourceBt = tr2.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            ObjectIdCollection blocksToClone = new ObjectIdCollection();
                            foreach (ObjectId item in sourceBt)
                            {
                                BlockTableRecord btr = tr2.GetObject(item, OpenMode.ForRead) as BlockTableRecord;
                                if (!bt.Has(btr.Name))
                                {
                                    // Anonymous and layout records are never copied, only named
                                    // blocks that the drawing lacks.
                                    if (btr.IsAnonymous == false && btr.IsLayout == false)
                                    {
                                        blocksToClone.Add(item);
                                    }
                                }
                            }

                            IdMapping iMap = new IdMapping();
                            // Ignore keeps the drawing's own record when a clone collides with it,
                            // for example a nested block the drawing already has.
                            sourceDb.WblockCloneObjects(blocksToClone, db.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
                        }
                        catch (System.Exception ex)
                        {
                            // This part catches any exception, whereas the layer and dimension
                            // style parts catch only ZwSoft.ZwCAD.Runtime.Exception and let other
                            // types leave the method.
                            MessageBox.Show("Error while open file:" + dwgpath + "\n" + ex.Message);
                        }
                    }
                    #endregion
                    tr2.Commit();
                }
                // The file is loaded fully and closed before the outer transaction commits.
                sourceDb.CloseInput(true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Copies every model-space entity of dwgpath into db and returns the new ids in the
        /// source's iteration order. The clones are made with db's block table id as the owner
        /// argument and with DuplicateRecordCloning.Ignore for records they bring along. The source
        /// database is disposed by its using block after CloseInput. A missing file returns an
        /// empty collection without starting a transaction.
        /// </summary>
        public static ObjectIdCollection CloneDWG(this Database db, string dwgpath)
        {
            ObjectIdCollection result = new ObjectIdCollection();
            if (!File.Exists(dwgpath)) return result;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                db.BlockTableId.GetObject(OpenMode.ForRead);
                using (Database sourceDb = new Database(false, true))
                {
                    using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                    {
                        // The file is read after tr2 has started, and tr2 is then used for
                        // everything read from it.
                        sourceDb.ReadDwgFile(dwgpath, FileShare.Read, true, "");

                        BlockTableRecord sourceBtr = tr2.GetObject(sourceDb.ModelSpaceId(), OpenMode.ForRead) as BlockTableRecord;
                        ObjectIdCollection blockEntIds = new ObjectIdCollection();
                        foreach (ObjectId item in sourceBtr)
                        {
                            blockEntIds.Add(item);
                        }

                        IdMapping iMap = new IdMapping();
                        sourceDb.WblockCloneObjects(blockEntIds, db.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
                        // Each source id is looked up in iMap, so the i-th result is the clone of
                        // the i-th source entity.
                        foreach (ObjectId item in blockEntIds)
                        {
                            result.Add(iMap[item].Value);
                        }

                        tr2.Commit();
                    }
                    sourceDb.CloseInput(true);
                }
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Does the same cloning as CloneDWG. Afterwards, result takes whatever newids.Clone()
        /// returns, and newids.Delete() is called on the cloned ids before the commit. The caller
        /// gets Clone's collection, not ids. A missing file gives an empty collection.
        /// </summary>
        public static DBObjectCollection CloneFromDWG(this Database db, string dwgpath)
        {
            DBObjectCollection result = new DBObjectCollection();
            ObjectIdCollection newids = new ObjectIdCollection();
            if (!File.Exists(dwgpath)) return new DBObjectCollection();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                db.BlockTableId.GetObject(OpenMode.ForRead);
                using (Database sourceDb = new Database(false, true))
                {
                    using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                    {
                        sourceDb.ReadDwgFile(dwgpath, FileShare.Read, true, "");

                        BlockTableRecord sourceBtr = tr2.GetObject(sourceDb.ModelSpaceId(), OpenMode.ForRead) as BlockTableRecord;
                        ObjectIdCollection blockEntIds = new ObjectIdCollection();
                        foreach (ObjectId item in sourceBtr)
                        {
                            blockEntIds.Add(item);
                        }

                        IdMapping iMap = new IdMapping();
                        sourceDb.WblockCloneObjects(blockEntIds, db.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
                        foreach (ObjectId item in blockEntIds)
                        {
                            newids.Add(iMap[item].Value);
                        }

                        tr2.Commit();
                    }
                    sourceDb.CloseInput(true);
                }
                // Order matters here: Clone reads newids before Delete is called on them.
                result = newids.Clone();
                newids.Delete();
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Central lookup used by NewBlock, Initial, InitialAndBurst and the two-argument
        /// InitialBlockFromFile. It returns the id of a live definition named blockName in indb or
        /// the working database, and otherwise clones it from dwgpath. Null comes back when
        /// NotInitialBlockFromFile is set, when the file is missing, or when the file has no such
        /// block, and a message is printed in that last case. Unlike the InitialBlock family, it
        /// never prompts for a path.
        /// </summary>
        public static ObjectId InitialBlockId(string blockName, string dwgpath, Database indb = null)
        {
            Database db = indb == null ? HostApplicationServices.WorkingDatabase : indb;
            var id = ObjectId.Null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                if (bt.Has(blockName))
                {
                    var btr = bt[blockName];
                    // Only a non-erased record is reused; an erased one goes on to the file.
                    if (!btr.IsErased)
                    {
                        id = bt[blockName];
                        goto has;
                    }
                }

                // With the flag set, the jump to has commits and returns id, which is still Null
                // here.
                if (NotInitialBlockFromFile) goto has;

                string filepath = dwgpath;
                // goto end jumps past Commit, so the transaction is disposed uncommitted; that
                // loses nothing, because nothing has been written yet.
                if (!File.Exists(filepath)) goto end;

                Database sourceDb = new Database(false, true);

                string tempfilepath = sourceDb.TryReadFile(filepath);

                // Danh sách các Block được Clone
                using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                {
                    // Lấy BlockTable từ source database
                    BlockTable blkTbl2 = tr2.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Danh sách ObjectID cho các phần của các Block sẽ được copy
                    ObjectIdCollection ids = new ObjectIdCollection();

                    // Kiểm tra đảm bảo Block phải tồn tại
                    if (blkTbl2.Has(blockName))
                    {
                        id = blkTbl2[blockName];
                        ids.Add(id);

                        // Bước quan trọng
                        // Thực hiện Clone cấu trúc Block và các thực thể bên trong Block
                        IdMapping iMap = new IdMapping();
                        // Ignore leaves any same-named record already in db as it is, instead of
                        // overwriting it as the Replace used by InitialBlock and
                        // InitialBlockFromFile does.
                        sourceDb.WblockCloneObjects(ids, db.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
                        id = iMap[id].Value;
                    }
                    else
                    {
                        // The message carries only the block name, not the file path.
                        EDs.WriteLine("Not Found block in: " + blockName);
                    }
                    tr2.Commit();
                }

                sourceDb.CloseInput(true);
                sourceDb.Dispose();
                if (File.Exists(tempfilepath))
                    File.Delete(tempfilepath);
            // Both the reuse path and the clone path commit here.
            has:
                tr.Commit();
            }
            return id;
        // Reached only through goto end, when the file doesn't exist; id is still Null.
        end: return id;
        }

        /// <summary>
        /// Gives the exploded entities of blockName, read from the file stored in Regs, plus one
        /// AttributeReference per non-constant attribute definition. None of these are added to a
        /// database; the definition read from the file is cloned into the drawing first.
        /// </summary>
        public static DBObjectCollection InitialBlockDBS(string blockName, Point3d p, string kpath, string kname, double angle, double scale, Database indb)
        {
            // result collects the exploded pieces and then the attribute references. It is
            // returned empty when the prompt is cancelled or the path is still missing.
            var result = new DBObjectCollection();
            Database db = indb == null ? HostApplicationServices.WorkingDatabase : indb;
            BlockReference br = null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var id = ObjectId.Null;
                if (blkTbl.Has(blockName))
                {
                    var btr1 = blkTbl[blockName];
                    if (!btr1.IsErased)
                    {
                        id = blkTbl[blockName];
                        goto has;
                    }
                }

                // Same path source and prompt as InitialBlock, with @"C:\" as the default.
                string filepath = Regs.Get(kpath, kname, @"C:\");
                if (!File.Exists(filepath))
                {
                    if (Vars.GetPath(kpath, kname, "", @"C:\", "Drawing (*.dwg)|*.dwg") != PromptStatus.OK)
                        return result;
                }
                filepath = Regs.Get(kpath, kname, @"C:\");
                if (!File.Exists(filepath)) return result;

                Database sourceDb = new Database(false, true);

                string tempfilepath = sourceDb.TryReadFile(filepath);

                using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                {
                    // Lấy BlockTable từ source database
                    BlockTable blkTbl2 = tr2.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    ObjectIdCollection ids = new ObjectIdCollection();

                    // Kiểm tra đảm bảo Block phải tồn tại
                    if (blkTbl2.Has(blockName))
                    {
                        id = blkTbl2[blockName];
                        ids.Add(id);

                        IdMapping iMap = new IdMapping();
                        // Ignore keeps a same-named record already in db instead of replacing it.
                        sourceDb.WblockCloneObjects(ids, db.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
                        id = iMap[id].Value;
                    }
                }

                sourceDb.CloseInput(true);
                sourceDb.Dispose();
                if (File.Exists(tempfilepath))
                    File.Delete(tempfilepath);
            has:
                // A definition already in the drawing and one just cloned from the file are both
                // exploded from the drawing, so the pieces refer to its own layers and styles.
                if (!id.IsNull)
                {
                    br = new BlockReference(p, id);
                    // A uniform scale from the single value, so 2 gives (2, 2, 2).
                    br.ScaleFactors = new Scale3d(scale, scale, scale);
                    br.Rotation = angle;
                    // Explode works on the unattached reference and puts new, database-less
                    // entities into result, placed by br's insertion point, scale and rotation.
                    br.Explode(result);
                    var blockTableRecord = id.GetObject(OpenMode.ForRead) as BlockTableRecord;
                    if (blockTableRecord != null)
                    {
                        //Inserindo os atributos, caso tenha?
                        foreach (ObjectId attId in blockTableRecord)
                        {
                            var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                            if (attDef != null)
                            {
                                if (!attDef.Constant)
                                {
                                    AttributeReference attRef = new AttributeReference();
                                    attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                    // Attribute references follow the exploded pieces in result,
                                    // one per non-constant definition, placed through
                                    // br.BlockTransform.
                                    result.Add(attRef);
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }

            return result;
        }

        /// <summary>
        /// Does the same explosion as the overload above, but only from a live definition already
        /// in the working drawing. No file is read, and a missing or erased name gives an empty
        /// collection. The Scale3d is used as given, so non-uniform scales are possible.
        /// </summary>
        public static DBObjectCollection InitialBlockDBS(string blockName, Point3d p, double angle, Scale3d scale)
        {
            var result = new DBObjectCollection();
            Database db = HostApplicationServices.WorkingDatabase;
            BlockReference br = null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var id = ObjectId.Null;
                if (blkTbl.Has(blockName))
                {
                    var btr1 = blkTbl[blockName];
                    if (!btr1.IsErased)
                    {
                        id = blkTbl[blockName];

                        br = new BlockReference(p, id);
                        br.ScaleFactors = scale;
                        br.Rotation = angle;
                        br.Explode(result);
                        var blockTableRecord = id.GetObject(OpenMode.ForRead) as BlockTableRecord;
                        if (blockTableRecord != null)
                        {
                            //Inserindo os atributos, caso tenha?
                            foreach (ObjectId attId in blockTableRecord)
                            {
                                var attDef = attId.GetObject(OpenMode.ForRead) as AttributeDefinition;
                                if (attDef != null)
                                {
                                    if (!attDef.Constant)
                                    {
                                        AttributeReference attRef = new AttributeReference();
                                        attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                        result.Add(attRef);
                                    }
                                }
                            }
                        }
                    }
                }

                tr.Commit();
            }

            return result;
        }

        /// <summary>
        /// Sets ed's current view to a new view centred on cen's X and Y, with the given height. Z
        /// is dropped, and the width and other view settings keep the new ViewTableRecord's
        /// defaults.
        /// </summary>
        public static void ZoomCenter(Editor ed, Point3d cen, double height)
        {
            ViewTableRecord ptr = new ViewTableRecord();
            ptr.CenterPoint = new Point2d(cen.X, cen.Y);
            ptr.Height = height;
            ed.SetCurrentView(ptr);
        }

        /// <summary>
        /// Finds the id of entryname in the table chosen by tp, returning Null when the name is
        /// absent and for any other TBType. Two types behave differently: DimStyle falls back to
        /// db.Dimstyle, the current dimension style, instead of giving Null for a missing name;
        /// LineType tries to load the name from "acad.lin" and checks again, ignoring load errors.
        /// The block, text style, layer and multiline style lookups only read.
        /// </summary>
        public static ObjectId Search(this Database db, string entryname, TBType tp)
        {
            var id = ObjectId.Null;
            using (var tr = db.TransactionManager.StartTransaction())
            {

                if (tp == TBType.Block)
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (bt.Has(entryname))
                    {
                        id = bt[entryname];
                    }

                }
                else if (tp == TBType.TextStyle)
                {
                    TextStyleTable ostbl = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    if (ostbl.Has(entryname))
                    {
                        id = ostbl[entryname];
                    }
                }
                else if (tp == TBType.DimStyle)
                {
                    DimStyleTable dmstbl = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                    if (dmstbl.Has(entryname))
                    {
                        id = dmstbl[entryname];
                    }
                    else
                    {
                        id = db.Dimstyle;
                    }
                }
                else if (tp == TBType.Layer)//Layer
                {
                    LayerTable la = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (la.Has(entryname))
                    {
                        id = la[entryname];
                    }

                }
                else if (tp == TBType.LineType)
                {
                    LinetypeTable Linettbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    if (Linettbl.Has(entryname))
                    {
                        id = Linettbl[entryname];
                    }
                    else
                    {
                        try
                        {
                            // Loading adds the linetype to the table, so the same opened table is
                            // checked again; if the file lacks the name, id stays Null.
                            db.LoadLineTypeFile(entryname, "acad.lin");
                            if (Linettbl.Has(entryname))
                            {
                                id = Linettbl[entryname];
                            }
                        }
                        catch
                        {
                        }

                    }
                }
                else if (tp == TBType.MLineStyle)
                {
                    // Multiline styles live in a dictionary, not a symbol table, so Contains and
                    // GetAt are used.
                    DBDictionary mlstyledict = (DBDictionary)tr.GetObject(db.MLStyleDictionaryId, OpenMode.ForRead);
                    if (mlstyledict.Contains(entryname))
                    {
                        id = mlstyledict.GetAt(entryname);
                    }
                }

                tr.Commit();
            }

            return id;
        }

        /// <summary>
        /// Adds a registered application record named appname to db, or to the working database
        /// when db is null, unless one already exists. The table is upgraded to write only when a
        /// record is added. Extended data stored under that name needs this registration.
        /// </summary>
        public static void AddRegApp(string appname, Database db = null)
        {

            using (var tr = (db ?? HostApplicationServices.WorkingDatabase).TransactionManager.StartTransaction())
            {
                var regTable = (RegAppTable)tr.GetObject((db ?? HostApplicationServices.WorkingDatabase).RegAppTableId, OpenMode.ForRead, false);

                if (!regTable.Has(appname))
                {
                    regTable.UpgradeOpen();
                    var regAppTableRecord = new RegAppTableRecord { Name = appname };
                    regTable.Add(regAppTableRecord);
                    tr.AddNewlyCreatedDBObject(regAppTableRecord, true);
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Tries to purge the block definition BlockName from the active document. A name not in
        /// the table counts as success. If the block can't be purged and RenameIfUnSuccess is true,
        /// the user is asked whether to rename it with a random suffix: OK renames it and returns
        /// true, and Cancel returns false. eng picks English or Vietnamese text.
        /// </summary>
        public static bool PurgeBlock(string BlockName, bool RenameIfUnSuccess = false, bool eng = true)
        {
            bool res = false;
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForWrite, false, true) as BlockTable;

                if (acBlkTbl.Has(BlockName))
                {
                    ObjectIdCollection blockIds = new ObjectIdCollection();
                    blockIds.Add(acBlkTbl[BlockName]);
                    // Purge removes from blockIds every id that is still referenced, so whatever
                    // is left has no references and is erased below.
                    acCurDb.Purge(blockIds);
                    if (blockIds.Count > 0)
                    {
                        foreach (ObjectId btrblockItem in blockIds)
                        {
                            var odelete = acTrans.GetObject(btrblockItem, OpenMode.ForWrite, false, true);
                            odelete.Erase();
                        }
                        res = true;
                    }
                    else if (RenameIfUnSuccess)
                    {
                        // Path.GetRandomFileName gives eight characters, a dot and three more, so
                        // removing the dot leaves eleven: "Frame" becomes "Frame_" followed by
                        // eleven random letters and digits.
                        var rand = System.IO.Path.GetRandomFileName().Replace(".", "");
                        var newblkname = BlockName + "_" + rand;
                        var Show = System.Windows.Forms.MessageBox.Show(eng ? "Do you want to rename Block \"" + BlockName + "\" to \"" + newblkname + "\"?"
                                : "Bạn có muốn đổi tên Block \"" + BlockName + "\" thành \"" + newblkname + "\"?",
                                eng ? "Can not purge that item - Tbls" : "Không thể dọn dẹp được Block - Tbls", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                        if (Show == DialogResult.OK)
                        {
                            // The rename works because the block table was opened for write, with
                            // forceOpenOnLockedLayer, at the start.
                            BlockTableRecord deletebtr = acTrans.GetObject(acBlkTbl[BlockName], OpenMode.ForWrite, false, true) as BlockTableRecord;
                            deletebtr.Name = newblkname;
                            EDs.WriteLine("Block \"" + BlockName + (eng ? "\" was renamed to \"" : "\" đã được đổi thành \"") + newblkname + "\"");
                            res = true;
                        }
                    }
                }
                else
                {
                    res = true;
                }
                acTrans.Commit();
            }
            return res;
        }

        /// <summary>
        /// Writes the generated thumbnail of block blkname in the active document to the folder
        /// bmppath, through the transaction-based ExtractThumbnail. The result is true only when a
        /// bitmap was saved.
        /// </summary>
        public static bool UpdateIcon(string blkname, string bmppath)
        {
            bool res = false;
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                res = ExtractThumbnail(blkname, bmppath, acTrans, blockTable);
                acTrans.Commit();
            }
            return res;
        }

        /// <summary>
        /// Tries the active document first and, only when that fails, the DWG at the path from
        /// Regs.Get(kpath, kname, def). In either case the bitmap goes to bmppath.
        /// </summary>
        public static bool ExtractThumbnail(string blkname, string bmppath, string kpath, string kname, string def)
        {
            bool res = false;
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                res = ExtractThumbnail(blkname, bmppath, acTrans, blockTable);
                acTrans.Commit();
            }
            if (!res)
            {
                // The argument order matches the (blkname, filepath, bmppath) overload, so the
                // Regs.Get value is the source file.
                res = ExtractThumbnail(blkname, Regs.Get(kpath, kname, def), bmppath);
            }
            return res;
        }

        /// <summary>
        /// Thumbnail of blkname from the active document into bmppath, with the same result rules
        /// as UpdateIcon.
        /// </summary>
        public static bool ExtractThumbnail(string blkname, string bmppath)
        {
            bool res = false;
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                res = ExtractThumbnail(blkname, bmppath, acTrans, blockTable);
                acTrans.Commit();
            }
            return res;
        }

        /// <summary>
        /// Writes blkname's thumbnail from the DWG at filepath into bmppath without touching the
        /// current drawing. A missing file gives false; otherwise the result is that of the
        /// transaction-based overload. The side database is disposed before any temporary copy is
        /// deleted.
        /// </summary>
        public static bool ExtractThumbnail(string blkname, string filepath, string bmppath)
        {
            bool res = true;
            if (!File.Exists(filepath)) return false;

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(filepath);

            // Start a transaction
            using (Transaction acTrans = sourceDb.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = acTrans.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                res = ExtractThumbnail(blkname, bmppath, acTrans, blockTable);
                acTrans.Commit();
            }

            sourceDb.Dispose();
            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return res;
        }

        /// <summary>
        /// Works like the filepath overload but skips the work when bmppath\blkname.bmp was written
        /// more recently than the DWG, returning true without opening the file. Example: a bitmap
        /// written at 10:05 with a drawing saved at 10:00 returns at once, while a drawing saved at
        /// 10:10 regenerates it. Equal times also regenerate, since only a later bitmap counts.
        /// </summary>
        public static bool ExtractThumbnailF(string blkname, string dwgpath, string bmppath)
        {
            bool res = true;
            if (!File.Exists(dwgpath)) return false;
            // The freshness check uses blkname as given, while the writer names the file after the
            // table record, with '*' turned into '_'.
            var bmpfile = bmppath + "\\" + blkname + ".bmp";
            //check date
            if (File.Exists(bmpfile))
            {
                var dbmp = System.IO.File.GetLastWriteTime(bmpfile);
                var ddwg = System.IO.File.GetLastWriteTime(dwgpath);
                if (dbmp.CompareTo(ddwg) > 0)
                {
                    return true;
                }
            }

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(dwgpath);


            // Start a transaction
            using (Transaction acTrans = sourceDb.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = acTrans.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                res = ExtractThumbnail(blkname, bmppath, acTrans, blockTable);
                acTrans.Commit();
            }

            sourceDb.Dispose();

            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return res;
        }

        /// <summary>
        /// Saves the whole drawing's stored thumbnail, not a block's, as bmppath\&lt;drawing
        /// name&gt;.bmp and returns that path, or "" when the DWG is missing. The same freshness
        /// rule applies: a bitmap newer than the drawing is returned without reading it. The folder
        /// is created if needed, and an older bitmap is deleted before saving.
        /// </summary>
        public static string DWGThumbnailF(string blkname, string dwgpath, string bmppath)
        {
            if (!File.Exists(dwgpath)) return "";
            var bmpfile = bmppath + "\\" + Path.GetFileNameWithoutExtension(dwgpath) + ".bmp";
            //check date
            if (File.Exists(bmpfile))
            {
                var dbmp = System.IO.File.GetLastWriteTime(bmpfile);
                var ddwg = System.IO.File.GetLastWriteTime(dwgpath);
                if (dbmp.CompareTo(ddwg) > 0)
                {
                    return bmpfile;
                }
            }

            Database sourceDb = new Database(false, true);

            string tempfilepath = sourceDb.TryReadFile(dwgpath);

            if (!Directory.Exists(bmppath))
            {
                Directory.CreateDirectory(bmppath);
            }

            if (File.Exists(bmpfile))
                File.Delete(bmpfile);

            // ThumbnailBitmap is the preview image stored in the DWG and read with the file.
            sourceDb.ThumbnailBitmap.Save(bmpfile);
            sourceDb.Dispose();

            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return bmpfile;
        }


        /// <summary>
        /// Renders a thumbnail of blkname from bt with CMLContentSearchPreviews.GetBlockTRThumbnail
        /// and saves it as iconPath\name.bmp, with '*' replaced by '_', overwriting any old file.
        /// Returns false when the name is missing or anonymous, and on any exception, whose message
        /// is printed.
        /// </summary>
        public static bool ExtractThumbnail(string blkname, string iconPath, Transaction tr, BlockTable bt)
        {
            bool res = false;
            try
            {
                if (bt.Has(blkname))
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[blkname], OpenMode.ForRead, false);
                    if (!btr.IsAnonymous)
                    {
                        // Convert the CompressedBitmap to a GDI Image
                        if (!Directory.Exists(iconPath))
                        {
                            Directory.CreateDirectory(iconPath);
                        }
                        // The WPF BitmapSource is converted to a System.Drawing Image so that
                        // Image.Save can write the file.
                        Image image = ImageSourceToGDI(CMLContentSearchPreviews.GetBlockTRThumbnail(btr) as BitmapSource);
                        // '*' isn't allowed in Windows file names, so a layout record such as
                        // "*Model_Space" is saved as "_Model_Space.bmp".
                        var path = iconPath + "\\" + btr.Name.Replace('*', '_') + ".bmp";
                        // Delete the file, if it exists
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        image.Save(path);
                        res = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                EDs.WriteLine(ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Gives the bitmap path that the thumbnail writers use: ("*Paper_Space", "icons") gives
        /// "icons\_Paper_Space.bmp".
        /// </summary>
        public static string ExtractBlockPath(string blockname, string iconPath)
        {
            return iconPath + "\\" + blockname.Replace('*', '_') + ".bmp";
        }

        /// <summary>
        /// Works like the transaction-based ExtractThumbnail but returns the written path, or the
        /// string "none" when the block is missing or anonymous or anything throws.
        /// </summary>
        public static string ExtractBlockThumbnail(string blkname, string iconPath, Transaction tr, BlockTable bt)
        {
            var path = "none";
            try
            {
                if (bt.Has(blkname))
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[blkname], OpenMode.ForRead, false);
                    if (!btr.IsAnonymous)
                    {
                        // Convert the CompressedBitmap to a GDI Image
                        if (!Directory.Exists(iconPath))
                        {
                            Directory.CreateDirectory(iconPath);
                        }
                        Image image = ImageSourceToGDI(CMLContentSearchPreviews.GetBlockTRThumbnail(btr) as BitmapSource);
                        var bmpfile = ExtractBlockPath(btr.Name, iconPath);
                        // Delete the file, if it exists
                        if (File.Exists(bmpfile))
                        {
                            File.Delete(bmpfile);
                        }
                        image.Save(bmpfile);
                        path = bmpfile;
                    }
                }
            }
            catch (System.Exception ex)
            {
                EDs.WriteLine(ex.Message);
            }
            return path;
        }

        /// <summary>
        /// Writes thumbnails for every named, non-layout, non-anonymous block in bt and returns how
        /// many were written. There is no catch, so an exception stops the loop and propagates, and
        /// the count is lost. Names are used as they are, without the '*' replacement.
        /// </summary>
        public static int ExtractThumbnails(string iconPath, Transaction tr, BlockTable bt)
        {
            int sucsess = 0;
            foreach (ObjectId btrId in bt)
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead, false);
                if (!btr.IsLayout && !btr.IsAnonymous)
                {
                    if (!Directory.Exists(iconPath))
                    {
                        Directory.CreateDirectory(iconPath);
                    }
                    Image image = ImageSourceToGDI(CMLContentSearchPreviews.GetBlockTRThumbnail(btr) as BitmapSource);
                    var path = iconPath + "\\" + btr.Name + ".bmp";
                    // Delete the file, if it exists
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    image.Save(path);
                    sucsess++;
                }

            }
            return sucsess;
        }

        /// <summary>
        /// Encodes src as a BMP into a memory stream and decodes it with System.Drawing. The stream
        /// is not disposed, because an Image from Image.FromStream needs its stream open for the
        /// image's lifetime.
        /// </summary>
        public static Image ImageSourceToGDI(BitmapSource src)
        {
            // Create an empty memory stream
            MemoryStream stream = new MemoryStream();
            // Create any type of BitmapEncoder, we chose Bmp
            BmpBitmapEncoder enc = new BmpBitmapEncoder();
            // Push the bitmap source into the encoder
            enc.Frames.Add(BitmapFrame.Create(src));
            // Save the image to the memory stream
            enc.Save(stream);
            stream.Flush();
            // Create the image from the memory stream
            return System.Drawing.Image.FromStream(stream);
        }

        /// <summary>
        /// Saves blkname's stored preview icon, not a generated thumbnail, to iconPath and returns
        /// the path. It returns "" when the block is missing, anonymous or has no icon, or when
        /// something throws. The old bitmap is deleted before HasPreviewIcon is checked, so a block
        /// without an icon ends up with no file. The name and path are printed.
        /// </summary>
        public static string ExtractPreviewIcon(string blkname, string iconPath, Transaction tr, BlockTable bt)
        {
            try
            {
                if (bt.Has(blkname))
                {
                    var btr = tr.GetObject(bt[blkname], OpenMode.ForRead, false) as BlockTableRecord;
                    if (!btr.IsAnonymous)
                    {
                        if (!Directory.Exists(iconPath))
                        {
                            Directory.CreateDirectory(iconPath);
                        }
                        var path = iconPath + "\\" + btr.Name.Replace('*', '_') + ".bmp";
                        EDs.Princ("fname=" + blkname + " " + path);
                        // Delete the file, if it exists
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        if (btr.HasPreviewIcon)
                        {
                            btr.PreviewIcon.Save(path);
                            return path;
                        }
                        EDs.Princ("btr.HasPreviewIcon=false");
                    }
                }
            }
            catch (System.Exception ex)
            {
                EDs.WriteLine(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Saves the stored preview icon of blkname from the DWG at Regs.Get(kpath, kname, def) to
        /// bmppath\name+suffix.bmp; "Door" with suffix "_s" gives "Door_s.bmp". The result is false
        /// only when that file is missing, and a missing icon is only printed, so whether a bitmap
        /// was written shows in the folder. The side database is disposed and any temporary copy
        /// deleted at the end.
        /// </summary>
        public static bool PreviewIconSave(string blkname, string bmppath, string kpath, string kname, string def,
            string suffix = "")
        {
            var res = true;
            string filepath = Regs.Get(kpath, kname, def);
            if (!File.Exists(filepath)) return false;
            Database sourceDb = new Database(false, true);
            string tempfilepath = sourceDb.TryReadFile(filepath);
            using (Transaction tr = sourceDb.TransactionManager.StartTransaction())
            {
                var bt = tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(blkname))
                {
                    var btr = tr.GetObject(bt[blkname], OpenMode.ForRead, false) as BlockTableRecord;
                    if (!btr.IsAnonymous)
                    {
                        if (!Directory.Exists(bmppath))
                        {
                            Directory.CreateDirectory(bmppath);
                        }
                        var path = bmppath + "\\" + btr.Name.Replace('*', '_') + suffix + ".bmp";
                        // Delete the file, if it exists
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        if (btr.HasPreviewIcon)
                        {
                            btr.PreviewIcon.Save(path);
                            res = true;
                        }
                        else
                        {
                            EDs.Princ("btr.HasPreviewIcon=false");
                        }
                    }
                }
                tr.Commit();
            }

            sourceDb.Dispose();
            if (File.Exists(tempfilepath))
                File.Delete(tempfilepath);
            return res;
        }

        /// <summary>
        /// Works like the file overload but reads the working drawing; whenever it returns, the
        /// result is true.
        /// </summary>
        public static bool PreviewIconSave(string blkname, string bmppath, string suffix = "")
        {
            var res = true;
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var bt = tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(blkname))
                {
                    var btr = tr.GetObject(bt[blkname], OpenMode.ForRead, false) as BlockTableRecord;
                    if (!btr.IsAnonymous)
                    {
                        if (!Directory.Exists(bmppath))
                        {
                            Directory.CreateDirectory(bmppath);
                        }
                        var path = bmppath + "\\" + btr.Name.Replace('*', '_') + suffix + ".bmp";
                        // Delete the file, if it exists
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        if (btr.HasPreviewIcon)
                        {
                            btr.PreviewIcon.Save(path);
                            res = true;
                        }
                        else
                        {
                            EDs.Princ("btr.HasPreviewIcon=false");
                        }
                    }
                }
                tr.Commit();
            }

            return res;
        }
    }
}
