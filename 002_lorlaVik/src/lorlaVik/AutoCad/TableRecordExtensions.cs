/*
 * Extension methods that assign layers, linetypes and text styles to entities, and create missing
 * layer and text style table records when needed. The SetLayer overloads that take kpath and kname
 * get a name from Regs.Get and pass it to the single-string SetLayer, which gets the layer through
 * AddLayer and then sets LayerId. AddLayer and AddTextStyle each open their symbol table for read
 * inside their own transaction. They return an existing record's id unchanged, and upgrade to
 * write only when a new record must be added. SetTextStyle falls back to AddTextStyle when the
 * requested style is missing and creation is allowed.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
namespace lorlaVik.AutoCad
{
    public static class TableRecordExtensions
    {
        #region LineType


        /// <summary>
        /// The entity's linetype stays unchanged when def is empty or db.Search finds no linetype
        /// of that name in the working database, so an unknown name is ignored rather than
        /// assigned.
        /// </summary>
        public static void SetLinetype(this Entity e, string def)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (def.Length > 0 && db.Search(def, TBType.LineType) != ObjectId.Null)
                e.Linetype = def;
        }

        #endregion
        #region layer
        /// <summary>
        /// The name from Regs.Get(kpath, kname, def) goes to SetLayer(Entity, string la), which C#
        /// prefers for a one-argument call over the overload that would need its optional db filled
        /// in.
        /// </summary>
        public static void SetLayer(this Entity e, string kpath, string kname, string def = "0")
        {
            var laname = Regs.Get(kpath, kname, def);
            e.SetLayer(laname);
        }
        /// <summary>
        /// An empty def does nothing, and a null db means the working database. AddLayer creates
        /// the layer if it is missing. A Null id from it, for a blank or invalid name, leaves
        /// LayerId untouched.
        /// </summary>
        public static void SetLayer(this Entity e, string def = "0", Database db = null)
        {
            if (def.Length > 0)
            {
                var id = (db ?? HostApplicationServices.WorkingDatabase).AddLayer(def);
                if (id != ObjectId.Null)
                    e.LayerId = id;
            }
        }
        /// <summary>
        /// Works on an ObjectId in its own transaction and opens the entity for write, erased
        /// objects included. A failure to open or cast is swallowed, so the transaction still
        /// commits. With createnew false the layer is not created first, so setting Layer by name
        /// works only if that layer already exists.
        /// </summary>
        public static void SetLayer(this ObjectId id, string kpath, string kname, bool createnew = true)
        {
            var laname = Regs.Get(kpath, kname, "0");
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                if (createnew)
                    id.Database.AddLayer(laname);
                try
                {
                    (tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity).Layer = laname;
                }
                catch
                {
                }
                tr.Commit();
            }
        }
        public static void SetLayer(this Entity ent, string kpath, string kname, string def, bool createnew = true)
        {
            var laname = Regs.Get(kpath, kname, def);
            ent.SetLayer(laname);
        }
        /// <summary>
        /// An entity not yet added to a database has a Null ObjectId, so the layer is made in the
        /// working database. Otherwise it goes into the entity's own database, so LayerId points
        /// into the same database as the entity.
        /// </summary>
        public static void SetLayer(this Entity ent, string la)
        {
            var objid = ent.ObjectId == ObjectId.Null ?
                HostApplicationServices.WorkingDatabase.AddLayer(la) :
                ent.Database.AddLayer(la);
            try
            {
                if (ent != null && objid != ObjectId.Null)
                    ent.LayerId = objid;
            }
            catch (System.Exception ex)
            {
                // Errors from setting LayerId are reported through EDs.Princ instead of being
                // thrown to the caller.
                EDs.Princ("SetLayer Error: " + ex.Message, "");
            }
        }
        public static ObjectId AddLayer(this Database db, string layername, bool isplottable=true,
            short colorIndex = 0, string line = "CONTINUOUS", bool cmdecho = false)

        {
            // A null, empty or whitespace-only name returns ObjectId.Null before any transaction
            // starts.
            if (layername == null || layername.Trim() == "")
                return ObjectId.Null;
            Editor ed = Curs.Editor as Editor;
            var layerObjId = ObjectId.Null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId,OpenMode.ForRead);
                try
                {
                    // An existing layer's id is returned as it is; isplottable, colorIndex and
                    // line are not applied to it.
                    if (lt.Has(layername))
                    {
                        if (cmdecho)
                            ed.WriteMessage("\nLayer \"{0}\" already exists.", new object[] { layername });
                        layerObjId = lt[layername];
                    }
                    else
                    {
                        //validate name,if has error,do some thing
                        SymbolUtilityServices.ValidateSymbolName(layername, false);

                        // ValidateSymbolName throws for an invalid name, and that lands in the
                        // catch below before any record is built.
                        LayerTableRecord ltr = new LayerTableRecord();

                        ltr.Name = layername;
                        // Index 0 keeps the new record's default color; for example, colorIndex 1
                        // sets ACI color 1.
                        if (colorIndex != 0)
                            ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                        ltr.IsPlottable = isplottable;
                        // If no linetype named line is found, the record keeps its default
                        // linetype.
                        ObjectId linetypeObjectId = db.Search(line, TBType.LineType);
                        EDs.Princ("id=" + linetypeObjectId.OldIdPtr.ToString(), "");
                        if (linetypeObjectId != ObjectId.Null)
                            ltr.LinetypeObjectId = linetypeObjectId;

                        // The table was opened for read and is upgraded only here, when a record
                        // is really added.
                        lt.UpgradeOpen();
                        layerObjId = lt.Add(ltr);
                        trans.AddNewlyCreatedDBObject(ltr, true);
                        if (cmdecho)
                            ed.WriteMessage("\nLayer \"{0}\" added.", new object[] { layername });
                    }
                }
                catch
                {
                    if (cmdecho)
                        ed.WriteMessage("\nInvalid layer name.");
                    // Returning before Commit disposes the transaction uncommitted, so nothing
                    // from this call is kept.
                    return ObjectId.Null;
                }
                trans.Commit();
            }
            return layerObjId;
        }


        #endregion

        #region Textstyletable
        /// <summary>
        /// def is the style looked up. name and font are used only to create a style when def is
        /// missing and createnew is true, so the new style may have a different name than def.
        /// Example: SetTextStyle("Notes", true, "Notes", "") creates Notes with Arial.ttf, because
        /// AddTextStyle replaces the empty font.
        /// </summary>
        public static void SetTextStyle(this Entity e, string def = "Standard",bool createnew=false,string name="", string font = "Arial.ttf")
        {
            // An entity not yet in a database has no Database, so the working database is searched
            // instead.
            var db = e.Database;
            if (db == null)
                db = HostApplicationServices.WorkingDatabase;
            var id=db.Search(def, TBType.TextStyle);
            if (id == ObjectId.Null & createnew && name!="")
                id = db.AddTextStyle(name, font);
            if (id != ObjectId.Null)
            {
                // Only DBText and MText receive the style id; other entity types are left
                // unchanged.
                if (e is DBText ed)
                    ed.TextStyleId = id;
                if(e is MText em)
                    em.TextStyleId = id;
            }
        }

        public static ObjectId AddTextStyle(this Database db, string textstylename, string font = "Arial.ttf")
        {
            // Only an empty font falls back to Arial.ttf; a null font is passed through.
            if (font == "") font = "Arial.ttf";
            EDs.WriteLine("AddTextStyle: TextstyleName=" + textstylename + " Font=" + font, "");
            ObjectId textStyleId = ObjectId.Null;
            using (Curs.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    TextStyleTable tsTable = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    try
                    {
                        //validate name,if has error,do some thing
                        SymbolUtilityServices.ValidateSymbolName(textstylename, false);

                        // An existing style is returned without its font being changed. These
                        // early returns leave the transaction uncommitted, which only ends a read.
                        if (tsTable.Has(textstylename))
                            return tsTable[textstylename];
                    }
                    catch
                    {
                        return ObjectId.Null;
                    }
                    TextStyleTableRecord tsTableRecord = new TextStyleTableRecord();
                    tsTableRecord.Name = textstylename;

                    tsTableRecord.FileName = font;

                    tsTable.UpgradeOpen();
                    textStyleId = tsTable.Add(tsTableRecord);
                    trans.AddNewlyCreatedDBObject(tsTableRecord, true);
                    trans.Commit();
                }
            }
            return textStyleId;
        }
        /// <summary>
        /// Follows the same flow as the overload above, but the style's font comes from a
        /// FontDescriptor instead of a file name, with no fallback. Logging happens only after the
        /// record is added.
        /// </summary>
        public static ObjectId AddTextStyle(this Database db, string textstylename, FontDescriptor font)
        {
            ObjectId textStyleId = ObjectId.Null;
            using (Curs.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    TextStyleTable tsTable = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    try
                    {
                        //validate name,if has error,do some thing
                        SymbolUtilityServices.ValidateSymbolName(textstylename, false);

                        if (tsTable.Has(textstylename))
                            return tsTable[textstylename];
                    }
                    catch
                    {
                        return ObjectId.Null;
                    }

                    TextStyleTableRecord tsTableRecord = new TextStyleTableRecord();
                    tsTableRecord.Name = textstylename;

                    tsTableRecord.Font = font;
                  

                    tsTable.UpgradeOpen();
                    textStyleId = tsTable.Add(tsTableRecord);
                    trans.AddNewlyCreatedDBObject(tsTableRecord, true);
                    ("AddTextStyle: TextstyleName=" + textstylename + " Font=" + font.ToString()).WriteLine();
                    trans.Commit();


                }
            }
            return textStyleId;
        }

        #endregion
    }
}
