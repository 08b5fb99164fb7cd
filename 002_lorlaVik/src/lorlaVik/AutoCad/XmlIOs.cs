/*
 * Converts objects to and from XML element trees by reflection, using ZwCAD geometry and database
 * types. ToXE walks an object's public properties and writes attributes for scalar-like values and
 * child elements for lists and nested project types. ReadXML walks writable properties and fills
 * them from attributes or child elements with matching names. The string entry point ReadXML<T>
 * handles simple types and point text itself, and for anything else it parses XML and hands off to
 * the element reader. Writer and reader agree on naming: lists sit under an element named after
 * the property, and nested objects under an element named after their type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using lorlaVik.AutoCad;
using System.Security.Cryptography;
using System.Reflection;
using System.Windows.Media;
using Exception = System.Exception;


namespace lorlaVik.AutoCad {
    public static class XmlIOs {
        private const bool log = true;
        /// <summary>
        /// Created on the first ToXE or ToXENotFull call and shared by both; the nested-type
        /// branches call LogWrite without a null check because the top of each method has already
        /// created it.
        /// </summary>
        private static Log l;
        private static bool debug = false;
        /// <summary>
        /// Simple types and points are returned as new converted values, because they can't be
        /// filled in place. Other types have their properties filled from the parsed XML and are
        /// returned as the same object, so callers should use the return value. A null or empty
        /// string, or a null obj, returns obj unchanged.
        /// </summary>
        public static object ReadXML<T>(this T obj, string str) {
            if (str != null && str != "" && obj != null) {
                bool isd = EDs.isDeveloper;
                if (IsSimple(obj.GetType())) {
                    // Conversion uses the static type T, not the runtime type of obj.
                    obj = (T)Converts.Convert(str, typeof(T));
                    return obj;
                }
                // Text such as "(1,2,3)" is stripped of its parentheses and split on commas;
                // "(1.5,2)" gives Z = 0, and each part is read with CDouble using 0 as the
                // fallback. Text with a single part, such as "(5)", is not handled here and drops
                // through to the XML path.
                if (obj.GetType() == typeof(Point3d) && str.Left(1) == "(" && str.Right(1) == ")") {
                    string[] a = str.Substring(1, str.Length - 2).Split(",");
                    if (a != null && a.Length > 1) {
                        return new Point3d(a[0].CDouble(0), a[1].CDouble(0), a.Length > 2 ? a[2].CDouble(0) : 0);
                    }
                }
                // A point in XML form is read from its X, Y and Z attributes and returned too.
                if (obj is Point3d) {
                    // If the text isn't XML, the parse exception is caught and processing
                    // continues with the general path below.
                    try {
                        return XElement.Parse(str).ToPoint3d();
                    } catch (Exception ex) {
                    }
                }
                // Both branches parse the text and pass the element to the object/XElement
                // overload, which is chosen because x is not a string. A parse or read exception
                // is caught, and a reference-type obj keeps whatever properties were set before
                // the failure.
                if (isd) {
                    try {
                        XElement x = XElement.Parse(str);
                        obj.ReadXML(x);
                    } catch (Exception ex) {
                    }
                } else {
                    try {
                        XElement x = XElement.Parse(str);
                        obj.ReadXML(x);
                    } catch (Exception ex) {
                    }
                }

            }
            return obj;
        }
        /// <summary>
        /// A missing attribute returns def without conversion, while a present one goes through
        /// Converts.Convert&lt;T&gt; with def passed along; for example, reading "Z" with default
        /// 0.0 from &lt;P X="1" Y="2"/&gt; gives 0.0.
        /// </summary>
        public static T GetAttribute<T>(this XElement x, XName xname, T def) {
            var datV = x.Attribute(xname);
            if (datV != null) {
                return Converts.Convert<T>(datV.Value, def);
            }
            return def;
        }//met
        /// <summary>
        /// Chooses one of three cases by the runtime type of obj. Lists get items appended, so
        /// existing items are kept. Plain objects only have properties set when data is found, so
        /// absent data leaves their current values.
        /// </summary>
        public static void ReadXML(this object obj,  XElement x) {
            if (x == null) return;
            if (obj is Point3d) {
                debug = true;
                obj = new Point3d(x.GetAttribute("X", 0.0), x.GetAttribute("Y", 0.0), x.GetAttribute("Z", 0.0));
                return;
            } else if (obj.IsList()) {
                // The item type is the first generic argument. Every child element becomes one
                // item whatever its name, and Activator needs a parameterless constructor for that
                // type.
                var t = obj.GetType().GetGenericArguments().First();
                foreach (var subx in x.Elements()) {
                    var a = Activator.CreateInstance(t);
                    // Point3d items are read from X, Y and Z attributes, the form ToXE(Point3d)
                    // writes; other items recurse into this method.
                    if (a is Point3d) a = subx.ToPoint3d(); else a.ReadXML(subx);
                    obj.GetType().GetMethod("Add").Invoke(obj, new object[] { a });
                }//for
                return;
            } else {
                // Only public writable properties take part, and an attribute named after the
                // property wins over a child element of the same name.
                foreach (var p in obj.GetType().GetProperties().Where(x1 => x1.CanWrite)) {
                    object v = null;
                    if (x.Attribute(p.Name) != null) {
                        var value = x.Attribute(p.Name).Value;
                        v = p.ConvertToValue(value);
                    } else {
                        var xe = x.Element(p.Name);
                        if (xe != null) {
                            // Lists are recognised by the generic type name "List`1", which
                            // List<T> itself matches. The property gets a freshly created list
                            // rather than additions to its old one.
                            if (p.PropertyType.Name.Contains("List`1")) {
                                var t = p.PropertyType.GetGenericArguments().First();
                                v = Activator.CreateInstance(p.PropertyType);
                                // Each child element is one point, matching the element per point
                                // that ToXE writes.
                                if (v is List<Point3d> pts) {
                                    foreach (var xpt in xe.Elements()) {
                                        pts.Add(xpt.ToPoint3d());
                                    }
                                } else if (v is List<string>) {
                                    // Items come from the list element's attribute values in
                                    // document order, ignoring the attribute names, which matches
                                    // ToXE writing simple items as attributes. For example, <Ids
                                    // System.Int32.0="3" System.Int32.1="7"/> yields [3, 7].
                                    // Values that convert to null are skipped.
                                    foreach (var pxe in xe.Attributes()) {
                                        if (pxe.Value != null) {
                                            var cvt = Converts.Convert(pxe.Value, t);
                                            if (cvt != null)
                                                v.GetType().GetMethod("Add").Invoke(v, new object[] { cvt });
                                        }
                                    }
                                } else if (t.IsSimple()) {
                                    foreach (var pxe in xe.Attributes()) {
                                        if (pxe.Value != null) {
                                            var cvt = Converts.Convert(pxe.Value, t);
                                            if (cvt != null)
                                                v.GetType().GetMethod("Add").Invoke(v, new object[] { cvt });
                                        }
                                    }
                                } else {
                                    // Complex item types: each child element becomes a new
                                    // instance that is filled recursively.
                                    foreach (var pxe in xe.Elements()) {
                                        var subobj = Activator.CreateInstance(t);
                                        subobj.ReadXML(pxe);
                                        v.GetType().GetMethod("Add").Invoke(v, new object[] { subobj });
                                    }
                                }

                                // Setting here and skipping the shared assignment below keeps a
                                // list property from being handled twice.
                                p.SetValue(obj, v);
                                continue;
                            }//if
                        } else {
                            // With no child element under the property name, properties whose type
                            // passes the namespace check are looked up under an element named by
                            // the type's full name. That is the element name ToXE gives nested
                            // objects.
                            if (p.PropertyType.Namespace.Any("lorlaVik", obj.GetType().Namespace)) {
                                xe = x.Element(p.PropertyType.FullName);
                                if (xe != null) {
                                    v = Activator.CreateInstance(p.PropertyType);
                                    v.ReadXML(xe);
                                }//if
                            }//if
                        }//if
                    }//if
                    // A null v means no data was found, so the property keeps its current value.
                    if (v != null) {
                        p.SetValue(obj, v);
                    }
                }//p
            }
        }//met
        /// <summary>
        /// The element is named by the point's full type name and carries X, Y and Z attributes;
        /// ToPoint3d reads this form back.
        /// </summary>
        public static XElement ToXE(this Point3d Pt) {
            XElement xe = new XElement(Pt.GetType().ToString());
            xe.Add(new XAttribute("X", Pt.X));
            xe.Add(new XAttribute("Y", Pt.Y));
            xe.Add(new XAttribute("Z", Pt.Z));
            return xe;
        }
        /// <summary>
        /// Stores only the object's handle, in a Value attribute.
        /// </summary>
        public static XElement ToXE(this ObjectId Pt) {
            XElement xe = new XElement(Pt.GetType().ToString());
            xe.Add(new XAttribute("Value", Pt.Handle));
            return xe;
        }
        /// <summary>
        /// Missing coordinates read as 0.0, so &lt;P X="1" Y="2"/&gt; gives (1, 2, 0).
        /// </summary>
        public static Point3d ToPoint3d(this XElement x) {
            return new Point3d(x.GetAttribute("X", 0.0), x.GetAttribute("Y", 0.0), x.GetAttribute("Z", 0.0));
        }
        /// <summary>
        /// Types listed here are not serialized as nested elements by ToXE or ToXENotFull, even
        /// when they are in a project namespace. The list starts empty and is public, so callers
        /// can add to it.
        /// </summary>
        public static List<Type> Skips = new List<Type>() {

        };
        /// <summary>
        /// Nullable types are judged by their underlying type: int? reduces to int and is simple,
        /// while DateTime is not primitive, an enum, string or decimal, so it is not.
        /// </summary>
        public static bool IsSimple(this Type type) {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                // nullable type, check if the nested type is simple.
                return IsSimple(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive
              || type.IsEnum
              || type.Equals(typeof(string))
              || type.Equals(typeof(decimal))
              ;
        }
        /// <summary>
        /// Returns null for a null object and also for an empty list. A non-empty Name names the
        /// list element and replaces property names on attributes; recursive calls always pass "".
        /// </summary>
        public static XElement ToXE(this object obj, string Name = "", bool full = true) {
            if (obj == null) return null;
            if (l == null) l = new Log("ToXE log", true, "ToXE");
            if (l != null) l.LogWrite("ToXE Pt=" + obj.GetType().Name + "/" + obj.GetType().Namespace);
            if (obj.GetType().IsSimple()) {
                // The element is named "Double" whatever the simple type is, so 7 as an int gives
                // <Double Value="7"/>.
                XElement xes = new XElement(typeof(double).Name);
                xes.Add(new XAttribute("Value", obj));
                return xes;
            } else if (obj.IsList()) {
                var m = obj.GetType().GetGenericArguments().First().ToString().RemoveInvalidXmlChars();
                XElement xee = new XElement(Name == "" ? "ListOf." + m :Name);
                ICollection gs = (ICollection)obj;
                // An empty list skips this block and reaches the final return null. Adding that
                // null to a parent element adds nothing.
                if (gs.Count > 0) {
                    foreach (var p in gs) {
                        xee.Add(p.ToXE("",true));
                    }//for
                    return xee;
                }
            } else {
                XElement xe = new XElement(obj.GetType().ToString().RemoveInvalidXmlChars());
                // A getter that throws is reported through EDs.Princ and that property is skipped;
                // properties whose value is null produce nothing.
                foreach (var p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
                    object value = null;
                    try {
                        value = p.GetValue(obj, null);
                    } catch (Exception ex) {
                        EDs.Princ(" ToXE: error while getValue pros=" + p.Name + " PropertyType=" + (p.PropertyType?.ToString()) + " of " + (obj.GetType()?.ToString()));
                        continue;
                    }
                    if (value != null) {
                        if (p.PropertyType.IsEnum) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, value));
                        } else if (value is ObjectId) {
                            ObjectId pt = (ObjectId)value;
                            // ObjectId values are written as handle strings, and collections of
                            // them as comma-separated handles, for example "1A,2B".
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, pt.Handle.ToString()));
                        } else if (value is ObjectIdCollection ocs) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, ocs.ToList().ToString(",", x => x.Handle.ToString())));
                        } else if (value is List<ObjectId> pts) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, pts.ToList().ToString(",", x => x.Handle.ToString())));
                            continue;
                        } else if (value is string ss) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, ss));
                            continue;
                        } else if (value is SolidColorBrush scb) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, scb.ToString()));
                        }else if (value is List<Point3d> pnts) {
                            XElement xep = new XElement(p.Name);
                            foreach (var pn in pnts) {
                                xep.Add(pn.ToXE());
                            }
                            xe.Add(xep);
                            continue;
                        } else if (value.IsList()) {
                            var gs = (ICollection)value;
                            if (gs.Count > 0) {
                                XElement xep = new XElement(p.Name);
                                int i = 0;
                                foreach (var g in gs) {
                                    if (g != null) {
                                        if (g.GetType().IsSimple()) {
                                            xep.Add(new XAttribute(g.GetType()?.ToString()  + "."+ (i++).ToString(), g));
                                        } else
                                            xep.Add(g.ToXE("", true));
                                    }
                                }
                                xe.Add(xep);
                                continue;
                            }
                        } else {
                            // Values of types that pass the namespace check are nested as full
                            // child elements named by their type; other values are written as
                            // their ToString text.
                            if (p.PropertyType.Namespace.Any("lorlaVik", obj.GetType().Namespace)) {
                                l.LogWrite(" p.PropertyType=" + p.PropertyType?.ToString() + " Namespace=" + p.PropertyType.Namespace);
                                if (!value.GetType().IsSimple() && !Skips.Contains(value.GetType())) {
                                    var xee = value.ToXE("", true);
                                    l.LogWrite(" nseted xe=" + xee);
                                    if (xee != null) {
                                        xe.Add(xee);
                                    }
                                }
                            } else if (value != null) {
                                xe.Add(new XAttribute(Name == "" ? p.Name : Name, value.ToString()));
                            }
                        }
                    }
                }
                return xe;
            }
            return null;
        }//met
         //non full
        public static XElement ToXENotFull(this object obj) {
            string Name = "";
            if (obj == null) return null;
            if (l == null) l = new Log("ToXE log", true, "ToXE");
            if (l != null) l.LogWrite("ToXE Pt=" + obj.GetType().Name + "/" + obj.GetType().Namespace);
            if (obj.GetType().IsSimple()) {
                XElement xes = new XElement(typeof(double).Name);
                xes.Add(new XAttribute("Value", obj));
                return xes;
            } else if (obj.IsList()) {
                var m = obj.GetType().GetGenericArguments().First().ToString().RemoveInvalidXmlChars();
                XElement xee = new XElement(Name == "" ? "ListOf." + m :Name);
                ICollection gs = (ICollection)obj;
                // A list of three items gives <ListOf.T Count="3"/>, where T is the item type name
                // with RemoveInvalidXmlChars applied, and no item elements.
                xee.Add(new XAttribute("Count", gs.Count));
                return xee;
            } else {
                XElement xe = new XElement(obj.GetType().ToString().RemoveInvalidXmlChars());
                foreach (var p in obj.GetType().GetProperties()) {
                    object value = p.GetValue(obj, null);
                    if (value != null) {
                        if (p.PropertyType.IsEnum) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, value));
                        } else if (value is ObjectId) {
                            ObjectId pt = (ObjectId)value;
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, pt.Handle.ToString()));
                        } else if (value is ObjectIdCollection ocs) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, ocs.ToList().ToString(",", x => x.Handle.ToString())));
                        } else if (value is List<ObjectId> pts) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, pts.ToList().ToString(",", x => x.Handle.ToString())));
                            continue;
                        } else if (value is string ss) {
                            xe.Add(new XAttribute(Name == "" ? p.Name : Name, ss));
                            continue;
                        } else if (value is List<Point3d> pnts) {
                            XElement xep = new XElement(p.Name);
                            foreach (var pn in pnts) {
                                xep.Add(pn.ToXE());
                            }
                            xe.Add(xep);
                            continue;
                        } else if (value.IsList()) {
                            var gs = (ICollection)value;
                            XElement xep = new XElement(p.Name);
                            // A list property becomes <Name Count="n"/>, keeping its size but not
                            // its items.
                            xep.Add(new XAttribute("Count", gs.Count));
                            xe.Add(xep);
                        } else {
                            if (p.PropertyType.Namespace.Any("lorlaVik", obj.GetType().Namespace)) {
                                l.LogWrite(" p.PropertyType=" + p.PropertyType?.ToString() + " Namespace=" + p.PropertyType.Namespace);
                                if (!value.GetType().IsSimple() && !Skips.Contains(value.GetType())) {
                                    // Nested objects go through the full ToXE, so their lists keep
                                    // their items.
                                    var xee = value.ToXE("", true);
                                    l.LogWrite(" nseted xe=" + xee);
                                    if (xee != null) {
                                        xe.Add(xee);
                                    }
                                }
                            } else if (value != null) {
                                xe.Add(new XAttribute(Name == "" ? p.Name : Name, value.ToString()));
                            }
                        }
                    }
                }//for
                return xe;
            }
            return null;
        }


    }//cls
}//ns
