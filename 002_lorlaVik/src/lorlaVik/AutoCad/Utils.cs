/*
 * Static helpers for a CAD add-in, in three groups. One group opens links and files through the
 * OS. Another uses reflection to read member names, print properties, copy matching properties
 * between objects and compare objects property by property. The third adds new entities to the
 * current space of the working database and copies drawing properties between entities. The
 * database helpers each use one transaction per call and swallow failures, returning ObjectId.Null
 * or an empty collection rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using AcApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using EntityCollection = ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection;
using ObjectIdCollection = ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection;
using TransactionManager = ZwSoft.ZwCAD.DatabaseServices.TransactionManager;
using Exception = System.Exception;

namespace lorlaVik.AutoCad
{
    public static class Utils
    {
        #region public classes

        /// <summary>
        /// The link goes straight into a ProcessStartInfo with its default settings, so whether a
        /// URL opens through its shell association depends on that default UseShellExecute value.
        /// </summary>
        public static void Goto(string link)
        {
            Process.Start(new ProcessStartInfo(link));
        }

        public static void Open(string filepath)
        {
            Process.Start(filepath);
        }

        /// <summary>
        /// Works only when the lambda body is a plain member access: () =&gt; item.Name gives
        /// "Name", while a body like () =&gt; a + b fails the cast with InvalidCastException.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
        {
            var expressionBody = (MemberExpression)memberExpression.Body;
            return expressionBody.Member.Name;
        }

        public static PropertyInfo[] GetProperties(object obj)
        {
            return obj.GetType().GetProperties();
        }

        /// <summary>
        /// Prints one Name=value line per public property; a null value prints as "Name=" with
        /// nothing after it.
        /// </summary>
        public static void Printf(object some_object)
        {
            foreach (var p in GetProperties(some_object))
            {
                var name = p.Name;
                object value = p.GetValue(some_object, null);
                EDs.WriteLine(p.Name + "=" + (value == null ? null : value.ToString()), "");
            }
        }

        /// <summary>
        /// Opens the current space (model or paper) of the working database for write, with
        /// forceOpenOnLockedLayer true so appending works on locked layers. A DBObject that is not
        /// an Entity still commits an empty transaction and returns ObjectId.Null. Any exception
        /// leaves the transaction uncommitted, so it is rolled back when disposed, and the result
        /// is ObjectId.Null.
        /// </summary>
        public static ObjectId AddToDatabase(DBObject db)
        {
            var id = ObjectId.Null;
            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    var btr =
                        tr.GetObject(HostApplicationServices.WorkingDatabase.CurrentSpaceId, OpenMode.ForWrite, false, true) as
                            BlockTableRecord;
                    var entity = db as Entity;
                    if (entity != null)
                    {
                        id = btr.AppendEntity(entity);
                        tr.AddNewlyCreatedDBObject(entity, true);
                    }

                    tr.Commit();
                }
            }
            catch
            {
                id = ObjectId.Null;
            }

            return id;
        }

        /// <summary>
        /// All or nothing within one transaction: if any append throws, nothing is committed and
        /// the returned collection is cleared. Items that are not entities are skipped, so a
        /// successful result can hold fewer ids than the input, and ids do not line up with input
        /// positions.
        /// </summary>
        public static ObjectIdCollection AddToDatabase(EntityCollection dbs)
        {
            var idc = new ObjectIdCollection();
            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    var btr =
                        tr.GetObject(HostApplicationServices.WorkingDatabase.CurrentSpaceId, OpenMode.ForWrite, false, true) as
                            BlockTableRecord;

                    foreach (var db in dbs)
                    {
                        var entity = db as Entity;
                        if (entity != null)
                        {
                            idc.Add(btr.AppendEntity(entity));
                            tr.AddNewlyCreatedDBObject(entity, true);
                        }
                    }

                    tr.Commit();
                }
            }
            catch
            {
                idc.Clear();
            }

            return idc;
        }

        /// <summary>
        /// Each inner collection gets its own transaction, so one failing collection yields an
        /// empty entry at its position while the others are still committed; the outer list
        /// therefore keeps one entry per input collection. A null list is caught and returns an
        /// empty list.
        /// </summary>
        public static List<ObjectIdCollection> AddToDatabase(List<EntityCollection> dbs)
        {
            var idscs = new List<ObjectIdCollection>();
            try
            {
                foreach (var dbcol in dbs)
                {
                    ObjectIdCollection idc = AddToDatabase(dbcol);
                    idscs.Add(idc);
                }
            }
            catch
            {
            }

            return idscs;
        }

        /// <summary>
        /// Starts with the general entity properties through SetPropertiesFrom. If either object is
        /// not an Entity, et is null and the resulting exception is swallowed, so nothing is
        /// copied. Polyline width is copied when both are polylines. Hatch pattern data is copied
        /// when both are hatches; otherwise block position, scale and rotation and text height are
        /// copied for matching pairs. An exception partway through leaves the target partly
        /// updated, with no error reported.
        /// </summary>
        public static void CopyProperties(DBObject source, DBObject target)
        {
            try
            {
                var es = source as Entity;
                var et = target as Entity;
                et.SetPropertiesFrom(es);
                var plS = source as Polyline;
                var plT = target as Polyline;
                if (plS is not null & plT is not null)
                    plT.ConstantWidth = plS.ConstantWidth;
                var hS = source as Hatch;
                var hT = target as Hatch;
                if (hS is not null & hT is not null)
                {
                    hT.SetPropertiesFrom(hS);
                    hT.SetHatchPattern(hS.PatternType, hS.PatternName);
                    hT.PatternScale = hS.PatternScale;
                    hT.PatternAngle = hS.PatternAngle;
                    hT.PatternSpace = hS.PatternSpace;
                }
                else
                {
                    var bS = source as BlockReference;
                    var bT = target as BlockReference;
                    if (bS is not null & bT is not null)
                    {
                        bT.ScaleFactors = bS.ScaleFactors;
                        bT.Position = bS.Position;
                        bT.Rotation = bS.Rotation;
                    }

                    var tS = source as DBText;
                    var tT = target as DBText;
                    if (tS is not null & tT is not null)
                        tT.Height = tS.Height;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// kname_by_kname is split on single spaces after upper-casing, so "layer color" gives
        /// LAYER and COLOR and sets both. A token containing both words, such as LAYERCOLOR,
        /// triggers both branches. Colour comes from Regs with a default index of 256, which is
        /// ByLayer in the ACI scheme.
        /// </summary>
        public static void SetPropertiesFromRegs(DBObject source, string kpath, string kname_by_kname)
        {
            var cn_arr = kname_by_kname.ToUpper().Split(' ');
            var es = source as Entity;
            if (es is null)
                return;
            foreach (var cn in cn_arr)
            {
                if (cn.Contains("LAYER")) es.SetLayer(kpath, cn);
                if (cn.Contains("COLOR"))
                {
                    var clr = Regs.Get<int>(kpath, cn, 256);
                    es.ColorIndex = clr;
                }
            }
        }

        /// <summary>
        /// Matches properties by name between the compile-time types T and TU, not the runtime
        /// types, so with T as object nothing is found. Null source values are skipped, so the
        /// destination keeps its old value. When types differ, a string target receives ToString(),
        /// and a string source for a LineWeight target is parsed by enum name: "LineWeight040"
        /// becomes LineWeight.LineWeight040, while an unparsable string skips that property. Any
        /// other mismatch is attempted, and the failure is only printed when princ is true.
        /// </summary>
        public static void CopyPropertiesTo<T, TU>(this T source, TU dest, bool princ = false, params string[] excepts)
        {
            if (princ) EDs.Princ("Try to Copy from " + source + " to " + dest, "");
            var sourceProps = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanRead)
                .ToList();

            List<PropertyInfo> destProps =
                typeof(TU).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanWrite).ToList();

            foreach (var sourceProp in sourceProps.Where(x => destProps.Any(x1 => x1.Name == x.Name)))
            {
                object val = sourceProp.GetValue(source, null);

                if (!sourceProp.Name.Any(excepts) && val != null)
                    try
                    {
                        var destProp = destProps.First(x => x.Name == sourceProp.Name);
                        object old = destProp.GetValue(dest, null);

                        if (destProp.PropertyType != sourceProp.PropertyType)
                        {
                            if (destProp.PropertyType == typeof(string))
                            {
                                val = val.ToString();
                            }
                            else if ((sourceProp.PropertyType == typeof(string)) &&
                                     (destProp.PropertyType == typeof(LineWeight)))
                            {
                                var lw = (LineWeight)destProp.GetValue(dest, null);
                                if (Enum.TryParse(val as string, out lw))
                                    val = lw;
                                else
                                    continue;
                            }
                        }

                        destProp.SetValue(dest, val, null);
                        if (princ)
                            EDs.Princ(
                                "sourceProp.Name=" + sourceProp.Name + "=" +
                                sourceProp.GetValue(source, null) + " dest=" +
                                (old == null ? null : old) + "/" + destProp.GetValue(dest, null) + "(" +
                                destProp.PropertyType + ")", "");
                    }
                    catch (Exception ex)
                    {
                        if (princ) EDs.Princ("Error at: " + sourceProp.Name + " " +
                                             sourceProp.GetValue(source, null) + "\n" + ex.Message, "");
                    }
            }
        }

        /// <summary>
        /// Unlike CopyPropertiesTo, null values are copied and no type conversion is tried. Only
        /// TargetInvocationException is swallowed, so a type mismatch (ArgumentException) escapes
        /// to the caller.
        /// </summary>
        private static void CopyPropertiesTo1<T, TU>(this T source, TU dest, bool princ = false,
            params string[] excepts)
        {
            List<PropertyInfo> sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
            List<PropertyInfo> destProps = typeof(TU).GetProperties().Where(x => x.CanWrite).ToList();

            foreach (var sourceProp in sourceProps)
            {
                if (!sourceProp.Name.Any(excepts))
                    try
                    {
                        if (destProps.Any(x => x.Name == sourceProp.Name))
                        {
                            var p = destProps.First(x => x.Name == sourceProp.Name);
                            if (p.CanWrite)
                            {
                                // check if the property can be set or no.
                                p.SetValue(dest, sourceProp.GetValue(source, null), null);
                                if (princ) EDs.Princ("sourceProp.Name=" + sourceProp.Name + "=" + sourceProp.GetValue(source, null), "");
                            }
                        }
                    }
                    catch (TargetInvocationException)
                    {
                    } // yes, I really want to ignore those
            }
        }

        /// <summary>
        /// Excluded names are matched exactly and case-sensitively. Null values are copied, and any
        /// failure on one property is swallowed so the loop carries on with the next.
        /// </summary>
        public static void CopyPropertiesToExcept<T, TU>(this T source, TU dest, params string[] strs)
        {
            List<PropertyInfo> sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
            List<PropertyInfo> destProps = typeof(TU).GetProperties().Where(x => x.CanWrite).ToList();

            foreach (var sourceProp in sourceProps)
                try
                {
                    if (strs.Contains(sourceProp.Name))
                        continue;
                    if (destProps.Any(x => x.Name == sourceProp.Name))
                    {
                        var p = destProps.First(x => x.Name == sourceProp.Name);
                        if (p.CanWrite)
                            p.SetValue(dest, sourceProp.GetValue(source, null), null);
                    }
                }
                catch
                {
                    // ignored
                }
        }

        /// <summary>
        /// Only one level deep: each public non-indexed property is compared with Equals, so reference-typed
        /// values match only if their own Equals says so. Both objects must have the exact same
        /// runtime type. Strings are compared as text and collections item by item.
        /// </summary>
        public static bool DeepCompare(this object obj, object another)
        {
            // Two null references are equal here; a single null makes the objects unequal on the
            // next line.
            if (ReferenceEquals(obj, another)) return true;
            if ((obj == null) || (another == null)) return false;
            //Compare two object's class, return false if they are difference
            if (obj.GetType() != another.GetType()) return false;
            // Strings are handled before the IEnumerable check because a string is also enumerable
            // and would otherwise be compared character by character.
            if (obj is string) return obj.Equals(another);
            if (obj is System.Collections.IEnumerable items) return items.Cast<object>().SequenceEqual(((System.Collections.IEnumerable)another).Cast<object>());

            // The loop does not stop at the first mismatch, so every getter on both objects is
            // invoked even after the result is already false.
            bool result = true;
            //Get all properties of obj
            //And compare each other
            foreach (PropertyInfo property in obj.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                object objValue = property.GetValue(obj);
                object anotherValue = property.GetValue(another);
                if (!Equals(objValue, anotherValue))
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// Goes one level deeper than DeepCompare. Non-class types are compared with Equals, and
        /// for classes each non-indexed property value is passed to DeepCompare.
        /// </summary>
        public static bool CompareEx(this object obj, object another)
        {
            if (ReferenceEquals(obj, another)) return true;
            if ((obj == null) || (another == null)) return false;
            //Compare two object's class, return false if they are difference
            if (obj.GetType() != another.GetType()) return false;

            var result = true;
            //Get all properties of obj
            //And compare each other
            if (!obj.GetType().IsClass)
            {
                return obj.Equals(another);
            }

            foreach (var property in obj.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                var objValue = property.GetValue(obj);
                var anotherValue = property.GetValue(another);
                // Calling the extension method on a null objValue does not throw, because it is a
                // static call; DeepCompare then returns true only if anotherValue is also null.
                if (!objValue.DeepCompare(anotherValue))
                    result = false;
            }

            return result;
        }


        #endregion public classes
    }
}
