/*
 * Extension helpers that move CAD points and arbitrary objects to and from XML and text, and read
 * or write public properties by reflection. Point collections round-trip as an element named after
 * the collection type holding one element per point with X, Y and Z attributes, and a missing
 * coordinate attribute reads as 0. The reflection helpers dump every public property as text,
 * reset properties to defaults, and assign values from name/value pairs, dictionaries or single
 * names, with TrySetValue turning text into the property's type through ConvertToValue.
 * InitialProperties and InitialList call ReadProperties last, so supplied pairs override the
 * defaults they just set. Many failures are caught and either ignored or printed through EDs.Princ
 * instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using static lorlaVik.AutoCad.StringExtensions;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Windows;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace lorlaVik.AutoCad;
public static class XmlExtensions
{
  /// <summary>
  /// Sets the attribute if it exists, otherwise adds it, so the element never gets a duplicate
  /// attribute. The value is stored as its ToString() text, so it must not be null, and the whole
  /// updated element comes back as XML text.
  /// </summary>
  public static string XUpdate(this XElement xs, string attribute, object value)
  {
    if (xs.Attribute(attribute) != null) xs.Attribute(attribute).Value = value.ToString(); else xs.Add(new XAttribute(attribute, value.ToString()));
    return xs.ToString();
  }
  /// <summary>
  /// Same update on XML text: the string must hold one well-formed element or Parse throws. The
  /// caller's string is left unchanged and the edited copy is returned.
  /// </summary>
  public static string XUpdate(this string str, string attribute, object value)
  {
    var xs = XElement.Parse(str);
    if (xs.Attribute(attribute) != null) xs.Attribute(attribute).Value = value.ToString(); else xs.Add(new XAttribute(attribute, value.ToString()));
    return xs.ToString();
  }
  /// <summary>
  /// Any parse failure is swallowed and gives an empty collection, so a caller cannot tell bad XML
  /// from a list with no points.
  /// </summary>
  public static Point3dCollection ToPoint3dCollection(this string xstr)
  {
    try
    {
      return ToPoint3dCollection(XElement.Parse(xstr));
    }
    catch { }
    return new Point3dCollection();
  }
  /// <summary>
  /// Reads every Point3d descendant at any depth, not just direct children. If an exception occurs
  /// partway, the points gathered so far are returned.
  /// </summary>
  public static Point3dCollection ToPoint3dCollection(this XElement xs)
  {
    var pts = new Point3dCollection();
    try
    {
      foreach (var pnt in xs.Descendants("Point3d"))
      {
        var x = pnt.Attribute("X") == null ? 0 : Maths.CDouble(pnt.Attribute("X").Value.ToString(), 0);
        var y = pnt.Attribute("Y") == null ? 0 : Maths.CDouble(pnt.Attribute("Y").Value.ToString(), 0);
        var z = pnt.Attribute("Z") == null ? 0 : Maths.CDouble(pnt.Attribute("Z").Value.ToString(), 0);
        pts.Add(new Point3d(x, y, z));
      }
      return pts;
    }
    catch { return pts; }
  }
  /// <summary>
  /// Element names come from runtime type names, giving &lt;Point3dCollection&gt;&lt;Point3d X=".."
  /// Y=".." Z=".." /&gt;&lt;/Point3dCollection&gt;, which ToPoint3dCollection finds again through
  /// its "Point3d" descendants.
  /// </summary>
  public static XElement ToXElement(this Point3dCollection pts)
  {
    XElement xElement = new XElement(pts.GetType().Name);
    foreach (Point3d item in pts)
    {
      XElement pt = new XElement(item.GetType().Name);
      pt.Add(new XAttribute("X", item.X));
      pt.Add(new XAttribute("Y", item.Y));
      pt.Add(new XAttribute("Z", item.Z));
      xElement.Add(pt);
    }
    return xElement;
  }
  /// <summary>
  /// Reads X, Y and Z from this element itself rather than from children. Pt is assigned only on
  /// success; false means an exception was caught and Pt keeps its old value.
  /// </summary>
  public static bool ToPoint(this XElement x, ref Point3d Pt)
  {
    try
    {
      var X = x.Attribute("X") == null ? 0 : Maths.CDouble(x.Attribute("X").Value.ToString(), 0);
      var Y = x.Attribute("Y") == null ? 0 : Maths.CDouble(x.Attribute("Y").Value.ToString(), 0);
      var Z = x.Attribute("Z") == null ? 0 : Maths.CDouble(x.Attribute("Z").Value.ToString(), 0);
      Pt = new Point3d(X, Y, Z);
      return true;
    }
    catch { return false; }

  }

  /// <summary>
  /// Splitting on the invalid file-name characters and concatenating the pieces drops those
  /// characters, and "%" is then removed as well, so "a:b%c.txt" becomes "abc.txt".
  /// </summary>
  public static string RemoveInvalidChars(this string filename)
  {
    return string.Concat(filename.Split(System.IO.Path.GetInvalidFileNameChars())).Replace("%", "");
  }
  /// <summary>
  /// Removes "+" first, then keeps only the characters XmlConvert.IsXmlChar accepts.
  /// </summary>
  public static string RemoveInvalidXmlChars(this string text)
  {
    return new string(text.Remove("+").Where(ch => System.Xml.XmlConvert.IsXmlChar(ch)).ToArray());
  }

  /// <summary>
  /// For a PropertyInfo the declared type is judged, and any IEnumerable except string counts, so
  /// arrays and dictionaries count too. For any other object, the generic definition must be
  /// assignable from List&lt;&gt;, which in practice means a List&lt;T&gt; instance.
  /// </summary>
  public static bool IsList(this object o)
  {
    if (o == null) return false;
    var t = o as PropertyInfo;
    if (t != null)
    {
      return typeof(IEnumerable).IsAssignableFrom(t.PropertyType) && t.PropertyType != typeof(string);
    }
    return o is IList && o.GetType().IsGenericType && o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>));
  }
  /// <summary>
  /// In practice true only for a Dictionary&lt;TKey,TValue&gt; instance.
  /// </summary>
  public static bool IsDictionary(this object o)
  {
    if (o == null) return false;
    return o is IDictionary && o.GetType().IsGenericType && o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(Dictionary<,>));
  }


  /// <summary>
  /// Builds one "Name: value" line per public property and joins them with splitter. A getter that
  /// throws is printed and its property skipped, and null values are left out.
  /// </summary>
  public static string PrincNewLines(this object Pt, string splitter = "\n")
  {
    if (Pt == null) return "";
    var ls = new List<string>();
    foreach (var p in Pt.GetType().GetProperties())
    {
      object pv;
      try { pv = p.GetValue(Pt); }
      catch (Exception ex)
      {
        EDs.Princ("PrincNewLines: " + ex.Message + "\n" + p.Name);
        continue;
      }
      // List<string> is tested before IList, so string lists print in full while any other list
      // prints only its count.
      var lst = pv as List<string>;
      if (lst != null)
      {
        if (lst != null)
          ls.Add(p.Name + ": " + lst.Join(", "));
      }
      else if (pv is IList v)
      {
        ls.Add(p.Name + ": " + v.Count.ToString());
      }
      else
      {
        try
        {
          // Each remaining type gets its own format: ObjectId shows the id with its handle,
          // Point3d and non-simple types go through XmlIOs.ToXE, and simple types use ToString.
          if (p.GetValue(Pt, null) != null)
          {
            if (p.GetValue(Pt, null) is ObjectId i)
            {
              ObjectId j = (ObjectId)i;
              ls.Add(p.Name + ": " + j.ToString() + " (" + j.Handle.ToString() + ")");
            }
            else if (p.GetValue(Pt, null) is Point3d Pt1)
            {
              ls.Add(p.Name + ": " + XmlIOs.ToXE(Pt1)?.ToString());
            }
            else if (p.GetValue(Pt, null) is Entity ent)
            {
              ls.Add(p.Name + ": " + ent.ToXYZ());
            }
            else if (p.GetValue(Pt, null) is SolidColorBrush cr)
            {
              ls.Add(p.Name + ": " + cr.ToString());
            }
            else ls.Add(p.Name + ": " + (p.PropertyType.IsSimple() ? p.GetValue(Pt, null).ToString() : XmlIOs.ToXE(p.GetValue(Pt, null)).ToString()));
          }

        }
        catch (Exception ex)
        {
          EDs.Princ("PrincNewLines: " + ex.Message + "\n" + p.Name);
        }
      }
    }
    return string.Join(splitter, ls);
  }
  /// <summary>
  /// Like PrincNewLines, but each non-list value becomes an element named after the property with a
  /// Value attribute, for example &lt;Width Value="2.5" /&gt;, and an ObjectId is stored as its
  /// handle. The prints are wrapped in their own try blocks, so a failing EDs.Princ cannot stop the
  /// loop.
  /// </summary>
  public static List<string> PrincProperties(this object Pt)
  {
    var ls = new List<string>();

    if (Pt == null) return ls;
    foreach (var p in Pt.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
    {
      object pv;
      try { pv = p.GetValue(Pt); }
      catch (Exception ex)
      {
        try { EDs.Princ("PrincNewLines: " + ex.Message + "\n" + p.Name); } catch { }
        continue;
      }
      if (pv is List<string> lst)
      {
        if (lst != null)
          ls.Add(p.Name + ": " + lst.Join(", "));
      }
      else if (pv is IList v)
      {
        ls.Add(p.Name + ": " + v.Count.ToString());
      }
      else
      {
        try
        {
          if (p.GetValue(Pt, null) != null)
          {
            XElement xElement = new XElement(p.Name);
            if (p.PropertyType == typeof(ObjectId))
            {
              xElement.Add(new XAttribute("Value", ((ObjectId)p.GetValue(Pt)).Handle.ToString()));
            }
            else if (p.PropertyType == typeof(Handle))
            {
              xElement.Add(new XAttribute("Value", p.PropertyType.IsSimple() ? p.GetValue(Pt).ToString() : XmlIOs.ToXE(p.GetValue(Pt)).ToString()));
            }
            else if (p.PropertyType.IsSimple())
            {
              xElement.Add(new XAttribute("Value", p.GetValue(Pt).ToString()));
            }
            else xElement.Add(new XAttribute("Value", p.GetValue(Pt).ToString()));
            ls.Add(xElement.ToString());
          }
        }
        catch (Exception ex)
        {
          try
          {
            EDs.Princ("PrincNewLines: " + ex.Message + "\n" + p.Name);
          }
          catch { }
        }
      }
    }

    return ls;
  }
  /// <summary>
  /// Plain ToString of each non-null public property. There is no null check, so Pt must not be
  /// null.
  /// </summary>
  public static string PropertyList(this object Pt, string splitter = "\n")
  {
    var ls = new List<string>();
    foreach (var p in Pt.GetType().GetProperties())
    {
      try
      {
        if (p.GetValue(Pt, null) != null)
        {
          ls.Add(p.Name + ": " + p.GetValue(Pt, null).ToString());
        }
      }
      catch (Exception ex)
      {
        EDs.Princ("ToXE: " + ex.Message + "\n" + p.Name);
      }
    }
    return string.Join(splitter, ls.ToArray());
  }
  /// <summary>
  /// Resets every writable property: string to "", double and int to 0, Guid to a fresh NewGuid(),
  /// and list-like types to an empty instance. Other types keep their values. ReadProperties then
  /// applies objs, so explicit pairs win over these defaults.
  /// </summary>
  public static void InitialProperties(this object obj, params object[] objs)
  {
    var props = obj.GetType().GetProperties().Where(x => x.CanWrite);
    foreach (var p in props)
    {
      if (p.PropertyType == typeof(string)) p.SetValue(obj, "");
      else if (p.PropertyType == typeof(double)) p.SetValue(obj, 0d);
      else if (p.PropertyType == typeof(int)) p.SetValue(obj, 0);
      else if (p.PropertyType == typeof(Guid)) p.SetValue(obj, Guid.NewGuid());
      else if (p.IsList())
      {
        // Arrays get a zero-length array because they have no parameterless constructor. Any other
        // list-like type must be a concrete class with one, or Activator throws.
        var lObj = p.PropertyType.IsArray ? Array.CreateInstance(p.PropertyType.GetElementType(), 0) : Activator.CreateInstance(p.PropertyType);
        p.SetValue(obj, lObj);
      }
    }
    obj.ReadProperties(objs);
  }
  /// <summary>
  /// Unlike InitialProperties, this only fills list-like properties that are still null and leaves
  /// every other value alone.
  /// </summary>
  public static void InitialList(this object obj, params object[] objs)
  {
    var props = obj.GetType().GetProperties().Where(x => x.CanWrite);
    foreach (var p in props)
    {
      if (p.IsList())
      {
        if (p.GetValue(obj) == null)
        {
          var lObj = p.PropertyType.IsArray ? Array.CreateInstance(p.PropertyType.GetElementType(), 0) : Activator.CreateInstance(p.PropertyType);
          p.SetValue(obj, lObj);
        }
      }
    }
    obj.ReadProperties(objs);
  }
  /// <summary>
  /// objs alternate name and value, for example ("Width", 2.0, "Name", "A"). Names match public
  /// properties case-insensitively through ToUpper, and the first match is set. Values are assigned
  /// unconverted, so each must already be of the property's type. A null value skips its pair,
  /// names must not be null, fewer than two items do nothing, and a trailing odd item is ignored.
  /// </summary>
  public static void ReadProperties(this object obj, params object[] objs)
  {
    if (objs.Length > 1)
    {
      for (int i = 0; i < objs.Length - 1; i++)
      {
        if (objs[i].GetType() == typeof(string))
        {
          string prop = objs[i].ToString().ToUpper();
          var v1 = objs[i + 1];
          if (v1 == null) { i++; continue; }
          foreach (var p in obj.GetType().GetProperties())
          {
            if (p.Name.ToUpper() == prop)
            {
              p.SetValue(obj, v1);
              break;
            }
          }
        }
        // Together with the loop's own increment, this moves two slots to the next name. The
        // null-value branch does its own i++ before continue for the same reason.
        i++;
      }
    }
  }
  /// <summary>
  /// Each property takes the first key that matches its name ignoring case. Guid, double, int,
  /// Point3d and string targets are converted from the value's text; other types are assigned as
  /// they are. A null value leaves the property untouched.
  /// </summary>
  public static void ReadProperties(this object obj, Dictionary<string, object> ds)
  {
    var props = obj.GetType().GetProperties();
    foreach (var p in props)
    {
      if (ds.Any(x => x.Key.ToUpper() == p.Name.ToUpper()))
      {
        var v1 = ds.FirstOrDefault(x => x.Key.ToUpper() == p.Name.ToUpper()).Value;
        if (v1 != null)
        {
          if (p.PropertyType == typeof(Guid))
            v1 = Guid.Parse(v1.ToString());
          if (p.PropertyType == typeof(double))
            v1 = Maths.ToDouble(v1.ToString(), 0);
          if (p.PropertyType == typeof(int))
            v1 = Maths.ToInt(v1.ToString(), 0);
          if (p.PropertyType == typeof(Point3d))
            v1 = Point3dExtensions.ToPoint3d(v1.ToString());
          if (p.PropertyType == typeof(string))
            v1 = v1.ToString();
          p.SetValue(obj, v1);
        }
      }
    }

  }
  /// <summary>
  /// Maps property names, in their original case, to their non-null values. Getters that throw, and
  /// any failure while adding, are swallowed, so such properties are simply absent.
  /// </summary>
  public static Dictionary<string, object> GetProperties(this object obj)
  {
    Dictionary<string, object> keys = [];
    var props = obj.GetType().GetProperties();
    foreach (var prop in props)
    {
      if (!keys.ContainsKey(prop.Name.ToUpper()))
      {
        try
        {
          if (prop.GetValue(obj) != null)
            keys.Add(prop.Name, prop.GetValue(obj));
        }
        catch { }

      }
    }
    return keys;
  }
  /// <summary>
  /// When the value's runtime type equals the property type it is assigned directly. ConvertToValue
  /// then runs anyway, and a non-null result is assigned again. Null src or value does nothing.
  /// </summary>
  public static void TrySetValue(this PropertyInfo p, object src, object obj)
  {
    if (src == null || obj == null) { return; }
    if (p.PropertyType == obj.GetType())
    {
      p.SetValue(src, obj);
    }
    var v = p.ConvertToValue(obj);
    if (v != null) p.SetValue(src, v);
  }
  /// <summary>
  /// Conversion always goes through obj.ToString(). Enums parse ignoring case, while byte, short,
  /// Guid and enum text that fails to parse throws. Unlisted types return null, which TrySetValue
  /// treats as nothing to set.
  /// </summary>
  public static object ConvertToValue(this PropertyInfo p, object obj)
  {
    if (obj == null) return null;
    object objValue = null;
    string v = obj.ToString();
    if (p.PropertyType.IsEnum)
    {
      objValue = Enum.Parse(p.PropertyType, v.ToString(), true);
    }
    else if (p.PropertyType == typeof(string))
    {
      objValue = v;
    }
    else if (p.PropertyType == typeof(double))
    {
      objValue = Maths.ToDouble(v, 0);
    }
    else if (p.PropertyType == typeof(int))
    {
      objValue = Maths.ToInt(v, 0);
    }
    else if (p.PropertyType == typeof(byte))
    {
      objValue = byte.Parse(v);
    }
    else if (p.PropertyType == typeof(short))
    {
      objValue = short.Parse(v);
    }
    else if (p.PropertyType == typeof(bool))
    {
      objValue = v.IsTrue();
    }
    else if (p.PropertyType == typeof(Point3d))
    {
      objValue = Point3dExtensions.ToPoint3d(v);
    }
    else if (p.PropertyType == typeof(Extents3d))
    {
      objValue = Point3dExtensions.ToExtents3d(v);
    }
    else if (p.PropertyType == typeof(Guid))
    {
      objValue = Guid.Parse(v);
    }
    else if (p.PropertyType == typeof(ObjectId))
    {
      objValue = ObjectIdExtensions.GetObjectId(v);
    }
    else if (p.PropertyType == typeof(List<ObjectId>))
    {
      objValue = ObjectIdExtensions.GetObjectIdCollection(v);
    }
    else if (p.PropertyType == typeof(ObjectIdCollection))
    {
      objValue = ObjectIdExtensions.GetObjectIdCollection(v).ToCollection();
    }
    return objValue;
  }
  /// <summary>
  /// The exact-case lookup runs first, and the case-insensitive lookup is only a fallback. A
  /// missing or read-only property only prints a message.
  /// </summary>
  public static void SetProperty(this object src, string propName, object value)
  {
    var dObj     // This is the preferred call
        = src.GetType().GetProperty(
            propName,
            BindingFlags.Public | BindingFlags.Instance) ??
        src.GetType().GetProperty(
            propName,
            BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
    if (dObj is not null && dObj.CanWrite)
    {
      dObj.TrySetValue(src, value);
    }
    else
    {
      EDs.Princ("SetProperty: " + src.GetType()?.ToString() + " has not have property name: " + propName);
    }
  }

  /// <summary>
  /// Returns def when the property is missing, null, or not exactly a T. For example,
  /// GetProperty&lt;double&gt;(o, "Width", 1.0) gives 1.0 if Width is an int, because a boxed int
  /// is not a double.
  /// </summary>
  public static T GetProperty<T>(this object src, string propName, T def)
  {
    var x = src.GetProperty(propName);
    if (x is T tv)
    {
      return tv;
    }
    else return def;
  }
  /// <summary>
  /// Same two-step lookup as SetProperty. A missing property gives null, and getter exceptions
  /// reach the caller.
  /// </summary>
  public static object GetProperty(this object src, string propName)
  {
    var dObj     // This is the preferred call
        = src.GetType().GetProperty(
            propName,
            BindingFlags.Public | BindingFlags.Instance) ??
        src.GetType().GetProperty(
            propName,
            BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
    if (dObj is null)
    {
      return null;
    }
    else
    {
      return dObj.GetValue(src, null);
    }
  }


  /// <summary>
  /// Builds one element from name/value pairs, so WriteProperties("Pt", "X", 1, "Y", 2) gives
  /// &lt;Pt X="1" Y="2" /&gt;. Pairs with a null value or a non-string name are skipped, and fewer
  /// than two arguments return "". A repeated name makes XElement.Add throw.
  /// </summary>
  public static string WriteProperties(string Xname, params object[] objs)
  {

    if (objs.Length > 1)
    {
      XElement xElement = new XElement(Xname);
      for (int i = 0; i < objs.Length - 1; i++, i++)
      {
        if (objs[i].GetType() == typeof(string) && objs[i + 1] != null)
        {
          xElement.Add(new XAttribute(objs[i].ToString(), objs[i + 1]));
        }
      }
      return xElement.ToString();
    }
    return "";
  }
}
public class XMLs
{
  /// <summary>
  /// Returns the attribute text, or def when the attribute is absent.
  /// </summary>
  public static string Attribute(XElement xml, string att, string def = "")
  {
    var s = def;
    if (xml.Attribute(att) != null)
    {
      s = xml.Attribute(att).Value.ToString();
    }
    return s;
  }
  /// <summary>
  /// Same as Attribute with an empty-string default.
  /// </summary>
  public static string Attribute1(XElement xml, string att)
  {
    var s = "";
    if (xml.Attribute(att) != null)
    {
      s = xml.Attribute(att).Value.ToString();
    }
    return s;
  }
}
