/*
 * Builds and reads the extended data (xdata) attached to drawing objects. InitXdata registers the
 * application name and starts a result buffer with its 1001 name entry. Append then turns each
 * argument into a typed xdata entry according to its runtime type. The AddXdata overloads assign
 * that buffer to an object, opening it in a transaction when given an ObjectId. RemoveXdata clears
 * sections by application, and the Get methods scan a buffer from a given index to recover points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class XdataExtensions
    {
        /// <summary>
        /// 用于设置Xdata的AppName
        /// </summary>
        /// <param name="T">对象</param>
        /// <param name="extras">其他</param>
        /// <returns>可区分的AppName</returns>
        public static string Xpath(this object T, params String[] extras)
        {
            // With a Type, that type is used; with any other object, its runtime type is used.
            // typeof(XdataExtensions).Xpath("a") gives "MIVELIA.lorlaVik.AutoCad.XdataExtensions.a".
            // With no extras, params passes an empty array, not null, so the result ends in ".".
            return "MIVELIA." + (T is Type t ? t.Namespace + "." + t.Name : T.GetType().Namespace + "." + T.GetType().Name) + (extras is null ? "" : "." + String.Join(".", extras));
        }
        /// <summary>
        /// Opens the object for write even on a locked layer (last argument true) so the DBObject
        /// overload may assign its xdata; the commit keeps the change.
        /// </summary>
        public static void AddXdata(this ObjectId id, string appname, params object[] objs)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var e = tr.GetObject(id, OpenMode.ForWrite, false, true);
                AddXdata(e, appname, objs);
                tr.Commit();
            }
        }
        public static void RemoveXdata(this DBObject dbObj, string appname = null)
        {
            var xbuff = dbObj.XData;
            // Only 1001 entries are visited; each one starts the section of one application inside
            // the combined buffer.
            if (xbuff != null)
                foreach (var v in xbuff.AsArray().Where(tv=>tv.TypeCode==1001))
                {
                    // A null or empty appname matches every section. Assigning a buffer that holds
                    // only the application name clears that application's data and leaves other
                    // sections in place.
                    if (appname == null || appname == "" || (v.Value as string).Eq(appname))
                    {
                        dbObj.XData = new ResultBuffer(new TypedValue[] {v });
                    }
                }
        }
        public static void AddXdata(this DBObject e, string appname, params object[] objs)
        {
            e.XData = InitXdata(e.Database, appname, objs);
        }
        public static ResultBuffer InitXdata(this Database db, string appname, params object[] objs)
        {
            // The 1001 entry must name an application in the registered-application table, so the
            // name is added through Tbls.AddRegApp before it is written.
            Tbls.AddRegApp(appname, db);
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue(1001, appname));
            rb.Append(objs);
            return rb;
        }
        public static void Append(this ResultBuffer rb, params object[] objs)
        {
            foreach (var o in objs)
            {
                // Null arguments are skipped and add no entry.
                if (o is null)
                    continue;
                if (o is string s)
                {
                    rb.Add(new TypedValue(1000, o));
                }
                else if (o is Guid g)
                {
                    // A Guid is stored as its text in a 1000 string entry.
                    rb.Add(new TypedValue(1000, g.ToString()));
                }
                else if (o is int i)
                {
                    // 1071 is the 32-bit integer group.
                    rb.Add(new TypedValue(1071, o));
                }
                else if (o is double d)
                {
                    // 1040 holds a real number, 1010 below holds a 3D point and 1005 holds a
                    // database handle.
                    rb.Add(new TypedValue(1040, o));
                }
                else if (o is Point3d p)
                {
                    rb.Add(new TypedValue(1010, o));
                }
                else if (o is Handle h)
                {
                    rb.Add(new TypedValue(1005, o));
                }
                else if (o is ObjectId id)
                {
                    // An ObjectId is stored through its handle, because 1005 entries hold handles.
                    Handle th = id.Handle;
                    rb.Add(new TypedValue(1005, th));
                }
                else if (o is ObjectIdCollection ids)
                {
                    // Each id in the collection becomes its own 1005 entry, in collection order.
                    foreach (ObjectId i2 in ids)
                    {
                        rb.Add(new TypedValue(1005, i2.Handle));
                    }
                }
                else
                {
                    // Reference-type sequences such as string[] or List<string> match
                    // IEnumerable<object> by covariance and are flattened recursively. The
                    // reference check stops an element that is the argument array itself from
                    // being walked again.
                    if (o is System.Collections.Generic.IEnumerable<object> objs1 && (object)objs1 != objs)
                        foreach (var o2 in objs1)
                            Append(rb, o2);
                    else if (o.GetType().IsArray)
                    {
                        if (o is IEnumerable<object> objs4)
                            foreach (var o2 in objs4)
                                Append(rb, o2);
                    }
                }
            }
        }
        public static List<Point3dCollection> GetPointCollectionList(this DBObject db, int nth, string appname)
        {
            List<Point3dCollection> ptsList = new List<Point3dCollection>();
            // With a null or empty appname the buffer of every application is scanned. Otherwise
            // only that application's section is scanned, and its index 0 is the 1001 name.
            ResultBuffer xd = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (xd != null)
            {
                var tvs = xd.AsArray();
                // Scanning starts at nth, so earlier entries are ignored. Each 1000 string is
                // parsed by ToPoint3dCollection and kept only when it yields at least one point.
                for (int i = nth; i < tvs.Length; i++)
                {
                    if (tvs[i].TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        Point3dCollection pts = $"{tvs[i].Value}".ToPoint3dCollection();
                        if (pts.Count>0)
                        {
                            ptsList.Add(pts);
                        }
                    }
                }
            }
            return ptsList;
        }
        public static Point3dCollection GetPointCollection(this DBObject db, int nth, string appname)
        {
            Point3dCollection pts = new Point3dCollection();

            ResultBuffer xd = appname == null || appname == "" ? db.XData : db.GetXDataForApplication(appname);
            if (xd != null)
            {
                var tvs = xd.AsArray();
                // Every 1010 point entry from index nth onward is collected in order; entries of
                // other types are passed over.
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
    }
}
