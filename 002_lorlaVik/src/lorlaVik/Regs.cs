/*
 * Stores and restores settings under registry paths through ModifyRegistry: a point as three X, Y
 * and Z values, a point list as a count plus indexed points, a date as six integers in a child
 * subkey, and an object as one value per property name. Kpath turns an object's type into a path.
 * GetNames and GetSubkeys return empty lists instead of failing on a missing key, and GetValues
 * and GetStrings build on GetNames. The property helpers pass name-value dictionaries to
 * XmlExtensions.ReadProperties to fill objects. Several reads store a default first when the value
 * is absent.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using System.Reflection;
using lorlaVik.AutoCad;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik
{
    public static partial class Regs
    {
        /// <summary>
        /// For kname Base the values are BaseX, BaseY and BaseZ, upper-cased by ModifyRegistry; a
        /// missing one is stored as 0 first, so an unset point reads as the origin.
        /// </summary>
        public static Point3d Get(string path, string kname)
        {
            var pt = new Point3d();
            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname + "X") == null)
                mr.Write(kname + "X", pt.X);
            if (mr.Readobject(kname + "Y") == null)
                mr.Write(kname + "Y", pt.Y);
            if (mr.Readobject(kname + "Z") == null)
                mr.Write(kname + "Z", pt.Z);
            return (new Point3d(Maths.CDouble(mr.Readobject(kname + "X"), 0), Maths.CDouble(mr.Readobject(kname + "Y"), 0), Maths.CDouble(mr.Readobject(kname + "Z"), 0)));
        }
        public static Point3dCollection GetPTS(string path, string kname )
        {
            var pts = new Point3dCollection();
            // The count written by the point-list Set; a missing count reads as -1 and yields an
            // empty collection.
            int count = Get(path, kname, -1);
            if (count < 1) return pts;
            for (int i = 0; i < count; i++)
            {
                // Point i lives under kname plus i, so kname P and i 2 read P2X, P2Y and P2Z.
                var pt = Get(path, kname + i.ToString());
                pts.Add(pt);
            }
            return pts;

        }
        public static void Set(string path, string kname, Point3d value)
        {
            var mr = new ModifyRegistry(path);
            mr.Write(kname + "X", value.X);
            mr.Write(kname + "Y", value.Y);
            mr.Write(kname + "Z", value.Z);
        }
        /// <summary>
        /// The count is written at kname itself, matching GetPTS. Points past the new count from an
        /// earlier, longer list stay stored, but GetPTS ignores them because it reads only count
        /// points.
        /// </summary>
        public static void Set(string path, string kname, Point3dCollection pts)
        {
            var mr = new ModifyRegistry(path);
            int i = 0;
            mr.Write(kname, pts.Count);
            
            foreach (Point3d pt in pts)
            {
                mr.Write(kname + i.ToString()+"X", pt.X);
                mr.Write(kname + i.ToString() + "Y", pt.Y);
                mr.Write(kname + i.ToString() + "Z", pt.Z);
                i = i + 1;
            }
        }
        public static string DefaultKpath(this object T)
        {
            return Kpath(T);

        }
        /// <summary>
        /// Uses T directly when it is a Type, otherwise its runtime type. The result normally has
        /// no SOFTWARE\ segment, so ModifyRegistry places it under its own fixed prefix.
        /// </summary>
        public static string Kpath(this object T, params string[] extras)
        {
            var k = "MIVELIA\\";
            var tt = T as Type;

            var k4 = (tt is Type ? tt.Namespace + "\\" + tt.Name : T.GetType().Namespace + "\\" + T.GetType().Name) + (extras != null ? string.Join("\\", extras) : "");

            return k + k4;
        }
        public static object GetObject(string path, string kname)
        {
            var mr = new ModifyRegistry(path);
            return mr.Readobject(kname);
        }
        /// <summary>
        /// Each part is a separate value under the subkey path\kname, and a missing part defaults
        /// to 1. Combinations the DateTime constructor rejects make it throw.
        /// </summary>
        public static DateTime GetDateTime(string path, string kname)
        {

            string kpath = path + "\\" + kname;
            var Year = Get(kpath, "Year", 1);
            var Month = Get(kpath, "Month", 1);
            var Day = Get(kpath, "Day", 1);
            var Hour = Get(kpath, "Hour", 1);
            var Minute = Get(kpath, "Minute", 1);
            var Second = Get(kpath, "Second", 1);
            return new DateTime(Year, Month, Day, Hour, Minute, Second);
        }
        /// <summary>
        /// Retrieve a registry string using a given path.  Null will not be returned ever.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="kname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetNotNull(string path, string kname, string value)
        {
            // Stores the default when the value is missing; an existing empty string is replaced
            // by the default only in the result and is not written back.
            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
            {
                mr.Write(kname, value);
            }
            var result = mr.Readobject(kname).ToString();

            if (result == "") result = value;
            return result;
        }
        /// <summary>
        /// The value kname under path holds a file path, default C:\; that file's last write time
        /// is stored in the subkey path\kname and returned.
        /// </summary>
        public static DateTime SetDateTime(string path, string kname)
        {
            var dt = File.GetLastWriteTime(Get(path, kname, @"C:\"));
            string kpath = path + "\\" + kname;
            Set(kpath, "Year", dt.Year);
            Set(kpath, "Month", dt.Month);
            Set(kpath, "Day", dt.Day);
            Set(kpath, "Hour", dt.Hour);
            Set(kpath, "Minute", dt.Minute);
            Set(kpath, "Second", dt.Second);
            return dt;
        }
        public static void SetDateTime(string path, string kname, DateTime dt)
        {
            string kpath = path + "\\" + kname;
            Set(kpath, "Year", dt.Year);
            Set(kpath, "Month", dt.Month);
            Set(kpath, "Day", dt.Day);
            Set(kpath, "Hour", dt.Hour);
            Set(kpath, "Minute", dt.Minute);
            Set(kpath, "Second", dt.Second);

        }
        /// <summary>
        /// A missing key gives a null from Subvalues, which is checked here, and any exception is
        /// swallowed, so the caller always gets a list.
        /// </summary>
        public static List<string> GetNames(string path)
        {
            var pcl = new List<string>();
            try
            {
                var mr = new ModifyRegistry(path);

                if (mr != null && mr.Subvalues() != null)
                    pcl = mr.Subvalues().ToList();
            }
            catch (Exception)
            {
            }
            return pcl;
        }
        /// <summary>
        /// Removes duplicates by their string form and keeps the first occurrence, in the order
        /// GetNames returns.
        /// </summary>
        public static List<string> GetStrings(string path)
        {
            var vals = GetValues(path);
            var result = new List<string>();
            if (vals.Count > 0)
                foreach (var val in vals)
                {
                    if (!result.Contains(val.ToString())) result.Add(val.ToString());
                }
            return result;

        }
        /// <summary>
        /// For a missing key Subkeys returns null and ToList throws; the catch turns that into an
        /// empty list.
        /// </summary>
        public static List<string> GetSubkeys(string path)
        {
            var pcl = new List<string>();
            try
            {
                var mr = new ModifyRegistry(path);
                pcl = mr.Subkeys().ToList();
            }
            catch (Exception)
            {
            }
            return pcl;
        }
        /// <summary>
        /// Reads the given registry property sets into a list of objects
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        public static List<T> ReadRegistryProperties<T>(List<Dictionary<string, object>> vals)
        {
            var pcl = new List<T>(vals.Count);

            foreach (var d in vals)
            {
                // Needs T to have a public parameterless constructor, or CreateInstance throws.
                object v = Activator.CreateInstance<T>();
                XmlExtensions.ReadProperties(v, d);
                pcl.Add((T)v);
            }
            return pcl;
        }
        /// <summary>
        /// Each subkey becomes one dictionary of its non-null values, and subkeys with no values
        /// are left out. On an exception the message is shown and the dictionaries gathered so far
        /// are returned.
        /// </summary>
        public static List<Dictionary<string, object>> GetRegistryProperties(string kpath)
        {
            var dboos = new List<Dictionary<string, object>>();
            try
            {
                var subkeys = GetSubkeys(kpath);
                foreach (string subk in subkeys)
                {
                    var dboosr = new Dictionary<string, object>();
                    var mr = new ModifyRegistry(kpath + "\\" + subk);
                    var props = mr.Subvalues();
                    foreach (string prop in props)
                    {
                        var val = mr.Readobject(prop);
                        if (val != null) dboosr.Add(prop, val);
                    }
                    if (dboosr.Count > 0) dboos.Add(dboosr);

                }
            }
            catch (Exception e)
            {
                EDs.Msg(e.Message + "/" + kpath);
            }

            return dboos;
        }
        public static void GetRegistryProperties(this object Pt, string sub)
        {
            var sub2 = sub;
            // Values stored directly under sub, not in its subkeys, are applied to Pt.
            var ds = GetRegistry(sub2);
            XmlExtensions.ReadProperties(Pt, ds);

        }
        /// <summary>
        /// Same as the single-path overload, applied to the subkeys of kpath\kname.
        /// </summary>
        public static List<Dictionary<string, object>> GetRegistryProperties(string kpath, string kname)
        {
            var dboos = new List<Dictionary<string, object>>();
            try
            {
                var subkeys = GetSubkeys(kpath + "\\" + kname);
                foreach (string subk in subkeys)
                {
                    var dboosr = new Dictionary<string, object>();
                    var mr = new ModifyRegistry(kpath + "\\" + kname + "\\" + subk);
                    var props = mr.Subvalues();
                    foreach (string prop in props)
                    {
                        var val = mr.Readobject(prop);
                        if (val != null) dboosr.Add(prop, val);
                    }
                    if (dboosr.Count > 0) dboos.Add(dboosr);

                }
            }
            catch (Exception e)
            {
                EDs.Msg(e.Message + "/" + kpath + "\\" + kname);
            }

            return dboos;
        }
        /// <summary>
        /// Properties that are null are not written, so their older stored values stay. Names go
        /// through Write, which upper-cases them.
        /// </summary>
        public static void SetRegistryProperties(this object Pt, string sub)
        {
            var mr = new ModifyRegistry(sub);
            foreach (PropertyInfo pi in Pt.GetType().GetProperties())
            {
                if (pi.GetValue(Pt, null) != null)
                    mr.Write(pi.Name, pi.GetValue(Pt, null));
            }
        }
        /// <summary>
        /// The whole subkey is removed first, so no entries from an earlier, longer list remain.
        /// Values are named 00, 01 and so on, and only the first number are kept: 40 values with
        /// the default give 00 to 29.
        /// </summary>
        public static void SetStrings(string path, IEnumerable<string> values, int number = 30)
        {
            DeletePath(path);
            if (values.Count() == 0) return;
            for (int i = 0; i < Math.Min(values.Count(), number); i++)
            {
                Set(path, i.ToString("00"), values.ElementAt(i));
            }
        }
        public static void DeletePath(string path)
        {
            var mr = new ModifyRegistry(path);
            // Deletes only when the subkey exists, so a missing path is not an error.
            mr.DeleteSubKeyTree();

        }
        public static List<object> GetValues(string path)
        {
            var fl = new List<object>();
            var mr = new ModifyRegistry(path);
            var kns = GetNames(path);
            if (kns != null && kns.Count > 0)
                foreach (var km in kns)
                {
                    try
                    {
                        // Follows the name order from GetNames; a read that throws is skipped, so
                        // positions can shift.
                        fl.Add(mr.Readobject(km));
                    }
                    catch (Exception)
                    {
                    }
                }
            return fl;
        }
        /// <summary>
        /// A missing key gives an empty dictionary, because Subvalues returns null and the loop is
        /// skipped.
        /// </summary>
        public static Dictionary<string, object> GetRegistry(string kpath)
        {
            var k = kpath;
            var dbo = new Dictionary<string, object>();
            var mr = new ModifyRegistry(k);
            var kns = mr.Subvalues();
            if (kns != null && kns.Length > 0)
                foreach (var km in kns)
                {
                    var vl = mr.Readobject(km);
                    if (vl != null) dbo.Add(km, vl);
                }
            return dbo;
        }
    }
}
