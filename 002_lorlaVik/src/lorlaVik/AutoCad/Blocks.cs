/*
 * Builds block definitions from entities and reads or writes the attributes and dynamic properties
 * of block references in the ZwCAD drawing database. The block builders take an empty name as a
 * request for a generated name ("NEO" plus Maths.RandomString(8)), validate it, and then add the
 * record and its entities in one transaction on HostApplicationServices.WorkingDatabase. The
 * ObjectId overloads open the object in their own transaction and hand the opened BlockReference
 * to matching extension methods. Those extensions work on whatever open mode the caller provides.
 * Property and tag names are matched case-insensitively, and most failures are swallowed or
 * printed through EDs.Princ, so callers get defaults instead of exceptions.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using Decadv = ZwSoft.ZwCAD.DatabaseServices;
using Geom = ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{

public static class Blocks
{

    /// <summary>
    /// Copies the name into a local because the core overload takes it by ref.
    /// </summary>
    public static ObjectId New(this DBObjectCollection dbs, Geom.Point3d bspt, string name, ResultBuffer rb = null)
    {
        string newname = name;
        return dbs.New(bspt, ref newname, rb);
    }

    /// <summary>
    /// An empty name makes the core overload generate one.
    /// </summary>
    public static ObjectId New(this DBObjectCollection dbs, Geom.Point3d bspt,  ResultBuffer rb = null)
    {
        string newname = "";
        return dbs.New(bspt, ref newname, rb);
    }

    /// <summary>
    /// Creates a new block definition from in-memory entities and inserts one reference to it in
    /// the current space at bspt. The returned id is that reference's id, not the definition's,
    /// because btrId is reassigned when the reference is appended.
    /// </summary>
    public static ObjectId New(this DBObjectCollection dbs, Geom.Point3d bspt, ref string blkname, Decadv.ResultBuffer rb = null)
    {
        ObjectId btrId = ObjectId.Null;
        string name = blkname == "" ? "NEO" + Maths.RandomString(8) : blkname;
        // ValidateSymbolName throws on an illegal name before any transaction is opened, so
        // nothing is written to the drawing.
        SymbolUtilityServices.ValidateSymbolName(name, false);

        Database db = HostApplicationServices.WorkingDatabase;

        using (Transaction trans = db.TransactionManager.StartTransaction())
        {
            BlockTable bt; bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // A clash never reuses an existing definition here: a caller name such as "DOOR" that
            // already exists is replaced by a fresh generated name, retried until it is unused.
            while (bt.Has(name))
                name = "NEO" + Maths.RandomString(8);

            BlockTableRecord btr = new Decadv.BlockTableRecord();
            btr.Name = name;
            btr.Origin = bspt;

            // The block table was opened for read, so it must be upgraded before Add can insert
            // the record.
            bt.UpgradeOpen();
            btrId = bt.Add(btr);
            // Registering the new record with the transaction lets commit keep it and lets an
            // abort undo it.
            trans.AddNewlyCreatedDBObject(btr, true);


            // Each item must be an Entity that is not yet in a database, since it is appended
            // directly. A non-Entity throws, and the transaction is disposed without Commit, which
            // rolls back the definition.
            foreach (Entity ent in dbs)
            {
                btr.AppendEntity(ent);
                trans.AddNewlyCreatedDBObject(ent, true);
            }

            // The two trailing arguments skip erased objects and force the open even if the space
            // is on a locked layer.
            BlockTableRecord currentSpaceTable = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;

            // Placing the reference at the same point as the definition's origin makes the
            // entities appear where they were drawn.
            BlockReference br = new BlockReference(bspt, btrId);

            btrId = currentSpaceTable.AppendEntity(br);
            
            trans.AddNewlyCreatedDBObject(br, true);

            // XData is set only after the reference has been appended and registered, so it is
            // stored with a database-resident object.
            if (rb != null) br.XData = rb;

            trans.Commit();

        }

        // Prints the returned reference id to the command line.
        EDs.Princ("new btr=" + btrId.OldIdPtr.ToString(), "");
        return btrId;
    }

    /// <summary>
    /// Converts the list to an ObjectIdCollection and uses the deep-clone overload, so the source
    /// entities must already be in the database.
    /// </summary>
    public static ObjectId NewBlockTableRecord<T>(this List<T> dbs, Geom.Point3d bspt, ResultBuffer rb = null) where T: DBObject
    {
        string blkname = "";
        return dbs.ToCollection().NewBlockTableRecord(bspt, ref blkname);
    }

    /// <summary>
    /// Same as the overload above, but with a caller-chosen name.
    /// </summary>
    public static ObjectId NewBlockTableRecord<T>(this List<T> dbs, Geom.Point3d bspt, string name, ResultBuffer rb = null) where T : DBObject
    {
        string newname = name;
        return dbs.ToCollection().NewBlockTableRecord(bspt, ref newname);
    }

    /// <summary>
    /// Create Block into the database, 
    /// if the block is already existed,
    /// add another one copy is same name
    /// </summary>
    /// <param name="ids">ids to add</param>
    /// <param name="bspt">base point for new block</param>
    /// <param name="blkname">block name</param>
    /// <returns>the block table record(block definition)</returns>
    public static ObjectId NewBlockTableRecord(this ObjectIdCollection ids, Geom.Point3d bspt, ref string blkname)
    {
        ObjectId btrId = ObjectId.Null;
        string name = blkname == "" ? "NEO" + Maths.RandomString(8) : blkname;
        SymbolUtilityServices.ValidateSymbolName(name, false);

        Database db = HostApplicationServices.WorkingDatabase;
        using (Transaction trans = db.TransactionManager.StartTransaction())
        {
            BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (!bt.Has(name))
            {
                bt.UpgradeOpen();
                BlockTableRecord btr = new Decadv.BlockTableRecord();
                btr.Name = name;
                btr.Origin = bspt;
                bt.Add(btr);
                trans.AddNewlyCreatedDBObject(btr, true);
            }
            // Reading the id by name covers both branches, the record just added and the one that
            // already existed.
            btrId = bt[name];
            trans.Commit();
        }
        IdMapping iMap = new IdMapping();
        // Clones are made after the transaction has committed, with the definition as their owner.
        // The source entities stay where they are, and the id mapping is discarded.
        db.DeepCloneObjects(ids, btrId, iMap, false);
        return btrId;
    }

    /// <summary>
    /// Create Block into the database, if already exsted, return the existing one.
    /// </summary>
    /// <param name="dbs">Entities for making block</param>
    /// <param name="bspt">Base Point, ins point when insert new</param>
    /// <param name="blkname">block name, reference must be of the new block</param>
    /// <returns></returns>
    public static ObjectId NewBlockTableRecord(this DBObjectCollection dbs, Geom.Point3d bspt, ref string blkname)
    {
        ObjectId btrId = ObjectId.Null;
        string name = blkname == "" ? "NEO" + Maths.RandomString(8) : blkname;
        SymbolUtilityServices.ValidateSymbolName(name, false);

        Database db = HostApplicationServices.WorkingDatabase;

        using (Transaction trans = db.TransactionManager.StartTransaction())
        {
            BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt.Has(name))
            {
                btrId = bt[name];
            }
            else
            {

                while (bt.Has(name))
                    name = "NEO" + Maths.RandomString(8);

                BlockTableRecord btr = new Decadv.BlockTableRecord();
                btr.Name = name;
                btr.Origin = bspt;
                bt.UpgradeOpen();
                btrId = bt.Add(btr);
                trans.AddNewlyCreatedDBObject(btr, true);

                foreach (Entity ent in dbs)
                {
                    btr.AppendEntity(ent);
                    trans.AddNewlyCreatedDBObject(ent, true);
                }

            }
            trans.Commit();
        }
        return btrId;
    }

    /// <summary>
    /// Returns "" when id is not a block reference. Otherwise it delegates to the extension below,
    /// which opens its own nested transaction.
    /// </summary>
    public static string Attribute(ObjectId id, string tag, string value = null)
    {
        string returnstring = "";
        using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            BlockReference br = trans.GetObject(id, OpenMode.ForRead, false) as BlockReference;
            if (br != null)
            {
                returnstring = br.Attribute(tag, value);
                trans.Commit();
                return returnstring;
            }
            trans.Commit();
        }
        return returnstring;
    }

    /// <summary>
    /// Reads the text of the attribute whose tag matches when value is null, and writes value into
    /// every matching attribute otherwise. In write mode it returns "". In read mode it returns the
    /// last match, or "" if no tag matches.
    /// </summary>
    public static string Attribute(this BlockReference br, string tag, string value = null)
    {
        string returnstring = "";
        using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {

            foreach (ObjectId attId in br.AttributeCollection)
            {
                AttributeReference attribute = trans.GetObject(attId, OpenMode.ForRead, false) as AttributeReference;
                if (attribute != null)
                {
                    if (attribute.Tag.ToUpper() == tag.ToUpper())
                    {

                        if (value == null)
                        {
                            returnstring = attribute.TextString;
                        }
                        else
                        {
                            // Any failure to upgrade or set the text is caught and ignored, so a
                            // failed write leaves the attribute unchanged without an error.
                            try
                            {
                                attribute.UpgradeOpen();
                                attribute.TextString = value;
                            }
                            catch { }
                        }

                    }
                }
            }
            trans.Commit();
        }
        return returnstring;
    }

    /// <summary>
    /// Takes tags and values in one array, with a value following its tag. With fewer than two
    /// items it returns without opening a transaction.
    /// </summary>
    public static void SetAttributes(this BlockReference br, params string[] tagandvalue)
    {
        if (tagandvalue.Length < 2) return;
        using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {

            foreach (ObjectId attId in br.AttributeCollection)
            {
                // Attributes are opened for write even on locked layers. Constant attributes are
                // skipped because their text lives in the definition.
                AttributeReference attribute = trans.GetObject(attId, OpenMode.ForWrite, false, true) as AttributeReference;
                if (attribute == null) continue;
                if (attribute.IsConstant) continue;

                for (int i = 0; i < tagandvalue.Length - 1; i++)
                {
                    string tag = tagandvalue[i];
                    if (attribute.Tag.ToUpper() == tag.ToUpper())
                        attribute.TextString = tagandvalue[i + 1];
                }
            }
            trans.Commit();
        }
    }

    /// <summary>
    /// Access the block property
    /// </summary>
    /// <param name="id">block's objectid</param>
    /// <param name="pros">property's name</param>
    /// <param name="value">null to read,not null to write</param>
    /// <returns>property's vaule type may change depends on the situation.</returns>
    public static object Property(ObjectId id, string pros, string value = null)
    {
        object property = null;
        
        using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            BlockReference br = trans.GetObject(id, value == null ? OpenMode.ForRead : OpenMode.ForWrite, false, true) as BlockReference;
            if (br != null)
            {
                property = br.Property(pros, value);
                trans.Commit();
                return property;
            }
            trans.Commit();
        }

        return property;
    }


    /// <summary>
    /// Reads a point stored as two dynamic properties named pros + " X" and pros + " Y", returned
    /// in world coordinates. It returns the origin only if the read fails.
    /// </summary>
    public static Geom.Point3d GetPoint3dProperty(this BlockReference br, string pros)
    {
        Geom.Point3d p = Geom.Point3d.Origin;

        return br.GetDynamicProperty<Geom.Point3d>(pros, p);
    }

    public static double GetDoubleProperty(this BlockReference br, string pros, double def = 0)
    {
        return br.GetDynamicProperty<double>(pros, def);
    }

    /// <summary>
    /// The type parameter selects the lookup: Point3d composes two doubles, double scans the
    /// dynamic properties, and anything else goes through Property and a direct cast. Any
    /// exception, including a failed cast, returns def.
    /// </summary>
    public static T GetDynamicProperty<T>(this BlockReference br, string pros, T def)
    {
        T val = def; 
        try
        {
            if (typeof(T) == typeof(Geom.Point3d))
            {
                // The X and Y values are in block space with Z set to 0. BlockTransform moves them
                // to world space, so a reference inserted at (10,5) with X=2, Y=3 and no rotation
                // or scale yields (12,8,0).
                var pt = new Geom.Point3d(br.GetDynamicProperty(pros + " X", 0.0), br.GetDynamicProperty(pros + " Y", 0.0), 0);
                return (T)Convert.ChangeType(pt.TransformBy(br.BlockTransform), typeof(T));
            }
            else if (typeof(T) == typeof(double))
            {
                foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
                    if (pro.PropertyName.ToUpper() == pros.ToUpper() && pro.Value is double)
                    {
                        return (T)Convert.ChangeType(pro.Value, typeof(T));
                    }
            }
            else
            {
                var o = Property(br, pros, null);
                if (o != null) val = (T)o;
            }
            return val;
        }
        catch
        {
            return val;
        }
    }
    /// <summary>
    ///read a block property as double
    /// </summary>
    /// <param name="br">blockreference</param>
    /// <param name="pros">property name</param>
    /// <param name="value">default value returned when the property cannot be read as double</param>
    /// <returns>prop value as double</returns>
    public static double DoubleProperty(this BlockReference br, string pros, double value = 0)
    {
        double val = value;
        try
        {
            if (Property(br, pros) is double v)
            {
                val = v;
            }
        }
        catch { }
        return val;
    }

    /// <summary>
    /// A non-string value makes the cast throw, and the catch keeps the default.
    /// </summary>
    public static string StringProperty(this BlockReference br, string pros, string value = "")
    {
        string val = value;
        try
        {
            val = (string)Property(br, pros);
        }
        catch { }
        return val;
    }

    /// <summary>
    /// Always opens the object for write, even when only reading. If id is not a block reference,
    /// the null result of the as cast throws, the message is printed, and null is returned.
    /// </summary>
    public static object Property(this ObjectId id, string pros, object value = null)
    {
        object prop = null;
        using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            try
            {
                prop = (trans.GetObject(id, OpenMode.ForWrite, false, true) as BlockReference).Property(pros, value);
            }
            catch (Exception e)
            {
                EDs.Princ(e.Message);
            }
            trans.Commit();
        }

        return prop;
    }

    /// <summary>
    ///access block property like visibility etc 
    /// </summary>
    /// <param name="br">blockreference</param>
    /// <param name="pros">property name</param>
    /// <param name="value">value to set prop, default to null to read</param>
    /// <returns>prop value when reading, otherwise null</returns>
    public static object Property(this BlockReference br, string pros, object value = null)
    {
        object prop = null;
        try
        {
            if (value == null)
            {
                foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
                {
                    if (pro.PropertyName.ToUpper() == pros.ToUpper()) return pro.Value;
                }
            }
            else
            {
                foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
                {
                    try
                    {
                        // Read-only properties are skipped. An exception while setting one
                        // property is swallowed so the scan continues with the next property.
                        if (pro.PropertyName.ToUpper() == pros.ToUpper() && !pro.ReadOnly)
                        {
                            if (pro.UnitsType == DynamicBlockReferencePropertyUnitsType.NoUnits)
                            {
                                // Properties without units keep their stored type: a current Int16
                                // value gets value parsed by Maths.CInt with 0 as its second
                                // argument, and any other type gets the string form.
                                if (pro.Value.GetType()==typeof(Int16))
                                    pro.Value = (Int16)Maths.CInt(value.ToString(), 0);
                                else
                                    pro.Value = value.ToString();
                            }
                            else if (pro.UnitsType == DynamicBlockReferencePropertyUnitsType.Angular)
                            {
                                // Angular values are taken in degrees and stored in radians, so a
                                // value of 90 becomes 90 × π / 180 ≈ 1.5708.
                                pro.Value = Maths.CDouble(value, 1) * Math.PI / 180;
                            }
                            else
                            {
                                // Linear and other unit types receive a double from Maths.CDouble
                                // with 1 as its second argument.
                                pro.Value = Maths.CDouble(value, 1);
                            }
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        catch(Exception e)
        {
            EDs.Princ(e.Message);
        }
        return prop;
    }


    /// <summary>
    /// get the list of dynamic prop of the block
    /// </summary>
    /// <param name="br"></param>
    /// <returns></returns>
    public static List<DynamicBlockReferenceProperty> GetPros(this BlockReference br)
    {
        var pros = new List<DynamicBlockReferenceProperty>();

        foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
        {
            pros.Add(pro);
        }

        return pros;
    }

    /// <summary>
    /// For each writable property of br, copies the value of the first property in br0 with the
    /// same name, without unit conversion, and logs each copy. br must already be open for write.
    /// </summary>
    public static void SetProsFrom(this BlockReference br, BlockReference br0)
    {
        foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
        {
            foreach (DynamicBlockReferenceProperty pro0 in br0.DynamicBlockReferencePropertyCollection)
                if (pro.PropertyName.ToUpper() == pro0.PropertyName.ToUpper() && !pro.ReadOnly)
                {
                    EDs.Princ("SetProsFrom: " + pro.PropertyName + " " + pro0.Value?.ToString());
                    pro.Value = pro0.Value;
                    break;
                }
        }
    }

    /// <summary>
    /// set the dynamic block properties
    /// </summary>
    /// <param name="br">block reference</param>
    /// <param name="objs">format: pro name, value,"....." </param>
    public static void SetPros(this BlockReference br, params object[] objs)
    {
        if (br == null) return;

        foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
        {
            for (int i = 0; i < objs.Length; i+=2)
            {
                string s = objs[i] as string;
                if (s == null) continue;
                var v = objs[i + 1];
                try
                {
                    if (pro.PropertyName.ToUpper() == s.ToUpper() && !pro.ReadOnly)
                    {
                        if (pro.UnitsType == DynamicBlockReferencePropertyUnitsType.NoUnits)
                        {
                            if (pro.Value.GetType() == typeof(Int16))
                                pro.Value = (Int16)Maths.CInt(v.ToString(), 0);
                            else
                                pro.Value = v.ToString();
                            
                        }
                        else if(pro.UnitsType == DynamicBlockReferencePropertyUnitsType.Angular)
                        {
                            pro.Value = Maths.CDouble(v, 1) * Math.PI / 180;
                        }
                        else
                        {
                            pro.Value = Maths.CDouble(v, 1);
                        }
                        // Stops at the first pair whose name matches, so if a name appears twice
                        // only the earlier value is applied.
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Conversion and set errors are logged with the property name and value, and
                    // the scan carries on.
                    EDs.Princ("SetPros Error at: "+pro.PropertyName +" "+v?.ToString()+" "+e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Uses the active document's database rather than WorkingDatabase, so the id must belong to
    /// that document. Returns "" for objects that are not block references.
    /// </summary>
    public static string GetName(ObjectId id)
    {
        Database db = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        string name = "";

        using (Transaction trans = db.TransactionManager.StartTransaction())
        {
            DBObject obj = trans.GetObject(id, OpenMode.ForRead);
            if (obj != null)
            {
                name = lorlaVik.AutoCad.Blocks.GetName(obj);
            }
            trans.Commit();
        }
        return name;
    }
    public static string GetName(DBObject obj)
    {

        Database db = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        string name = "";
        BlockReference br = obj as BlockReference;
        if (br != null)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = null;
                // A dynamic block reference points at an anonymous variant record, so its
                // DynamicBlockTableRecord is read instead to get the definition's name.
                if (br.IsDynamicBlock)
                {
                    btr = trans.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead, false) as BlockTableRecord;

                }
                else
                {

                    btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead, false) as BlockTableRecord;
                }
                name = btr.Name;
                trans.Commit();
            }
        }
        return name;
    }
}
}
