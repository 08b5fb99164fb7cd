/*
 * Looks up, reads and edits single entries of an object's extended data by their position in the
 * result buffer. Nth on a DBObject is the core reader: it takes the whole buffer, or only one
 * application's section when a name is given, and returns the value at index nth; index 0 of a
 * section is the 1001 application name. Find and Nearest filter collections by comparing the text
 * of that value with a wanted value, and Nearest then keeps the object closest to a point. IDNth
 * and the ID collectors turn entry text into ObjectIds through GetObjectId. ObjectId overloads
 * open objects in their own transaction and commit it before returning.
 */
using System;

namespace lorlaVik.AutoCad
{
    using ZwSoft.ZwCAD.ApplicationServices.Core;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.Geometry;

    public static class Xdata
    {
        public static DBObject Nearest(DBObjectCollection dbs, int nth, string appname, object value, Point3d p)
        {
            DBObject res = null;
            var objs = new DBObjectCollection();
            // A null value returns null at once, before any object is inspected.
            if (value is null)
                return null;
            foreach (DBObject db in dbs)
            {
                var name = db.Nth(nth, appname);
                // Values are matched by their ToString text, so an int 5 and a string "5" count as
                // equal.
                if (name != null && name.ToString() == value.ToString())
                {
                    objs.Add(db);
                }
            }
            // -1 marks that no distance has been kept yet. Negative results from DistToPoint are
            // skipped, and the strict > keeps the first of equal distances. Example: distances 5,
            // 2, 2 give the second object.
            var min = -1.0;
            foreach (DBObject db in objs)
            {
                var dis = db.DistToPoint(p);
                if (dis < 0) continue;
                if (min == -1 || min > dis)
                {
                    res = db; min = dis;
                }
            }
            return res;
        }
        public static ObjectId Nearest(ObjectIdCollection ids, int nth, string appname, object value, Point3d p)
        {
            ObjectId res = ObjectId.Null;
            if (value is null)
                return ObjectId.Null;
            var objs = new DBObjectCollection();
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId i in ids)
                {
                    // Any id that cannot be opened or read throws into the empty catch and is
                    // skipped.
                    try
                    {
                        var db = tr.GetObject(i, OpenMode.ForRead);
                        var name = db.Nth(nth, appname);
                        if (name != null && name.ToString() == value.ToString())
                        {
                            objs.Add(db);
                        }
                    }
                    catch { }
                }
                var min = -1.0;
                // Distances are measured inside the transaction because the objects collected
                // above were opened by it.
                foreach (DBObject db in objs)
                {
                    var dis = db.DistToPoint(p);
                    if (dis < 0) continue;
                    if (min == -1 || min > dis)
                    {
                        res = db.ObjectId; min = dis;
                    }
                }
                tr.Commit();
            }
            return res;
        }
        public static DBObjectCollection Find(DBObjectCollection dbs, int nth, string appname, object value)
        {
            var res = new DBObjectCollection();
            // A null value gives null, while a value that matches nothing gives an empty
            // collection.
            if (value is null)
                return null;
            foreach (DBObject db in dbs)
            {
                var name = db.Nth(nth, appname);
                if (name != null && name.ToString() == value.ToString())
                {
                    res.Add(db);
                }
            }
            return res;
        }
        public static ObjectIdCollection Find(ObjectIdCollection ids, int nth, string appname, object value)
        {
            if (value is null)
                return null;
            var res = new ObjectIdCollection();
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId i in ids)
                {
                    try
                    {
                        // openErased is false, so an erased id yields no object for matching.
                        var db = tr.GetObject(i, OpenMode.ForRead, false);
                        if (db is null) continue;
                        var name = db.Nth(nth, appname);
                        if (name != null && name.ToString() == value.ToString())
                        {
                            res.Add(i);
                        }
                    }
                    catch { }
                }
                tr.Commit();
            }
            return res;
        }

        public static void RegisterApp(string regAppName)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // The table is opened for read and upgraded only when the name is missing, so an
                // existing name leaves the table unmodified.
                RegAppTable rat = trans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                if (!rat.Has(regAppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord regAppTableRecord = new RegAppTableRecord();
                    regAppTableRecord.Name = regAppName;
                    rat.Add(regAppTableRecord);
                    trans.AddNewlyCreatedDBObject(regAppTableRecord, true);
                }
                trans.Commit();
            }
        }
        public static bool Nth(this ObjectId id, int nth, string appname, ref Point3d p)
        {
            var res = false;
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    var db = tr.GetObject(id, OpenMode.ForRead);
                    var rb = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
                    var rbs = rb.AsArray();
                    // Any failure, such as missing xdata, an nth past the end or an entry that is
                    // not a Point3d, is caught. In that case p is left unchanged and the result is
                    // false.
                    p = (Point3d)rbs[nth].Value;
                    res = true;
                }
                catch { }
                tr.Commit();
            }
            return res;
        }
        public static object Nth(this ObjectId id, int nth, string appname)
        {
            object res = null;
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                res = tr.GetObject(id, OpenMode.ForRead).Nth(nth, appname);
                tr.Commit();
            }
            return res;
        }
        public static T Nth<T>(this ObjectId id, int nth, string appname, T def)
        {
            var o = id.Nth(nth, appname);
            // Missing xdata or a missing entry returns def unchanged.
            if (o is null)
                return def;
            return o.Convert(def);
        }
        public static object Nth(this DBObject db, int nth, string appname)
        {
            // A null or empty appname reads the combined buffer of all applications, so indexes
            // run across every section. With a name, index 0 is that application's 1001 entry.
            // Example: for the section [1001 "APP", 1000 "A", 1071 5], nth 2 gives 5.
            ResultBuffer rb = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (rb != null)
            {
                TypedValue[] rbs = rb.AsArray();
                // An nth beyond the buffer returns null instead of throwing.
                if (rbs.Length > nth)
                    return rbs[nth].Value;
            }
            return null;
        }
        public static T Nth<T>(this DBObject db, int nth, string appname, T def)
        {
            var o = db.Nth(nth, appname);
            if (o is null)
                return def;
            return o.Convert(def);
        }

        public static ObjectId IDNth(this DBObject db, int nth, string appname="")
        {
            ObjectId id = ObjectId.Null;
            ResultBuffer rb = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (rb != null)
            {
                TypedValue[] rbs = rb.AsArray();
                // The entry's value is formatted as text and converted by GetObjectId; a missing
                // entry leaves ObjectId.Null.
                if (rbs.Length > nth)
                    id = $"{rbs[nth].Value}".GetObjectId();
            }
            return id;
        }
        public static ObjectId IDNth(this ObjectId id, int nth, string appname)
        {
            ObjectId res = ObjectId.Null;
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                res = tr.GetObject(id, OpenMode.ForRead).IDNth(nth, appname);
                tr.Commit();
            }
            return res;
        }
        public static DBObjectCollection FindById(this DBObjectCollection dbs, int nth, string appname, ObjectId id)
        {
            var res = new DBObjectCollection();
            // A null id returns an empty collection, so no object is compared against
            // ObjectId.Null.
            if (id == ObjectId.Null)
                return res;
            foreach (DBObject db in dbs)
            {
                var _id = db.IDNth(nth, appname);
                if (_id != ObjectId.Null && _id == id)
                {
                    res.Add(db);
                }
            }
            return res;
        }
        public static DBObject FindFirst(this DBObjectCollection dbs, int nth, string appname, ObjectId id)
        {
            DBObject res = null;
            if (id == ObjectId.Null)
                return res;
            // Returns the first match in collection order, or null when none matches.
            foreach (DBObject db in dbs)
            {
                var _id = db.IDNth(nth, appname);
                if (_id != ObjectId.Null && _id == id)
                {
                    return db;
                }
            }
            return res;
        }
        public static void SetXdata(this ObjectId id, int nth, string appname, object defaultvalue)
        {
            try
            {
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    // Opened for write even on a locked layer (last argument true).
                    var db = tr.GetObject(id, OpenMode.ForWrite, false, true);
                    if (db != null)
                        db.SetXdata(nth, appname, defaultvalue);
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                // Errors are reported through EDs.Princ rather than thrown to the caller.
                EDs.Princ("Xdata.Set: " + e.Message, "");
            }
        }
        public static void SetXdata(this DBObject db, int nth, string appname, object defaultvalue)
        {
            try
            {
                // Only a missing buffer stops here; the edit needs an existing entry at nth.
                ResultBuffer rb = appname != "" ? db.GetXDataForApplication(appname) : db.XData;
                if (rb is null)
                    return;
                TypedValue[] rbs = rb.AsArray();
                // The entry keeps its existing type code and only its value is replaced. An nth
                // past the end throws into the catch below.
                rbs[nth] = new TypedValue((int)rbs[nth].TypeCode, defaultvalue);
                rb = new ResultBuffer(rbs);
                // The array from AsArray is separate from the object, so the edit takes effect
                // only when the rebuilt buffer is assigned back.
                db.XData = rb;
            }
            catch (Exception e)
            {
                EDs.Princ("Xdata.Set: " + e.Message, "");
            }
        }
        public static Point3dCollection GetXdataPointCollection(this DBObject db, int nth, string appname)
        {
            Point3dCollection pts = new Point3dCollection();

            ResultBuffer xd = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (xd != null)
            {
                var tvs = xd.AsArray();
                // Collects every 1010 point entry from index nth onward, in order.
                for (int i = nth; i < tvs.Length; i++)
                {
                    if (tvs[i].TypeCode == (int)DxfCode.ExtendedDataXCoordinate)
                    {
                        pts.Add((Point3d)tvs[i].Value);
                    }
                }
            }
            return pts;
        }
        public static ObjectIdCollection GetXdataIDs(this DBObject db, int nth = 0, string appname = "")
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            ResultBuffer xd = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (xd != null)
            {
                var tvs = xd.AsArray();
                // Every entry from nth onward is tried as an id, whatever its type code; entries
                // that convert to ObjectId.Null are dropped.
                for (int i = nth; i < tvs.Length; i++)
                {
                    ObjectId id = $"{tvs[i].Value}".GetObjectId();
                    if (id != ObjectId.Null)
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }
        public static ObjectIdCollection GetIDs(this ResultBuffer rb, int nth = 0)
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            if (rb != null)
            {
                var tvs = rb.AsArray();
                // Performs the same scan as GetXdataIDs on a buffer the caller already holds; a
                // null buffer gives an empty collection.
                for (int i = nth; i < tvs.Length; i++)
                {
                    ObjectId id = $"{tvs[i].Value}".GetObjectId();
                    if (id != ObjectId.Null)
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }
    }
}
