/*
 * Wraps a block reference from a drawing in a plain object that keeps its placement, transform,
 * layer, extended data, attribute values and dynamic block properties, so callers can query them
 * after the transaction that read them has closed. The constructor does all the reading in its own
 * transaction, and the getter methods then work only on the copied dictionaries. The extension
 * methods open lists of object ids, keep those that are block references and build one wrapper, or
 * a subclass of it, per reference. Save and Read round-trip the object's string form through an
 * xrecord keyed by the runtime type name.
 */
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.BaseObject;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObject 
{
    public class Insert
    {
        public Point3d Position { get; set; }
        public Point3d PLeft { get; set; }
        public Point3d PRight { get; set; }
        public Point3d PUp { get; set; }
        public Point3d PDown { get; set; }
        public double Rotation { get; set; }
        public Matrix3d BlockTransform { get; set; }
        public Scale3d ScaleFactors { get; set; }
        public ObjectId ObjectId { get; set; }
        public Extents3d Extents3d { get; set; }
        public string Name { get; set; }
        public string RealName { get; set; }
        public string Layer { get; set; }
        public ObjectId LayerId { get; set; }
        public BlockReference BlockReference { get; set; }
        public DBObjectCollection DBObjectCollection { get; set; }
        public DBObject DBObject { get; set; }
        public ResultBuffer XData { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        /// <summary>
        /// Keyed by attribute tag and compared case-insensitively, so "NO" and "no" hit the same
        /// entry. All three dictionaries are filled only by the BlockReference constructor.
        /// </summary>
        public Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, ObjectId> AttributeIDs = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, object> DynamicProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Insert()
        {
        }

        /// <summary>
        /// Copies everything from br up front. Attributes and dynamic properties are read only when
        /// br.Database is non-null; otherwise both dictionaries stay empty and RealName keeps the
        /// value from br.RealName().
        /// </summary>
        public Insert(BlockReference br)
        {
            BlockReference = br;
            Position = br.Position;
            Rotation = br.Rotation;
            // When Bounds is null, Extents3d keeps its default value.
            if (br.Bounds != null)
                Extents3d = (Extents3d)(br.Bounds);

            BlockTransform = br.BlockTransform;
            ObjectId = br.ObjectId;
            ScaleFactors = br.ScaleFactors;
            RealName = br.RealName();
            Name = RealName;
            LayerId = br.LayerId;
            Layer = br.Layer;
            XData = br.XData;
            // For a dynamic block, the record of the dynamic definition is kept rather than the
            // one the reference itself points at.
            BlockTableRecord = br.IsDynamicBlock ? br.DynamicBlockTableRecord : br.BlockTableRecord;
            // Four points 20 units left, right, above and below the insertion point in the block's
            // own coordinates, mapped through the block transform so they follow rotation, scale
            // and mirroring. For example, with rotation 90° and scale 1, PRight lands 20 units
            // above Position.
            PLeft = new Point3d(-20, 0, 0).TransformBy(BlockTransform);
            PRight = new Point3d(20, 0, 0).TransformBy(BlockTransform);
            PUp = new Point3d(0, 20, 0).TransformBy(BlockTransform);
            PDown = new Point3d(0, -20, 0).TransformBy(BlockTransform);
            var doc = br.Database;
            if (doc != null)
            {
                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId item in br.AttributeCollection)
                    {
                        if (tr.GetObject(item, OpenMode.ForRead) is AttributeReference ar)
                        {
                            // The first attribute with a given tag wins and later duplicates are
                            // skipped, so both dictionaries always hold the same set of tags.
                            if (!Attributes.ContainsKey(ar.Tag) && !AttributeIDs.ContainsKey(ar.Tag))
                            {
                                Attributes.Add(ar.Tag, ar.TextString);
                                AttributeIDs.Add(ar.Tag, item);
                            }
                        }
                    }
                    if (br.IsDynamicBlock)
                    {
                        foreach (DynamicBlockReferenceProperty pro in br.DynamicBlockReferencePropertyCollection)
                        {
                            if (!DynamicProperties.ContainsKey(pro.PropertyName))
                            {
                                // Values are stored boxed as the property returns them, so casts
                                // in the getters must name the exact stored type.
                                DynamicProperties.Add(pro.PropertyName, pro.Value);
                            }
                        }
                        if (tr.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead) is BlockTableRecord btr)
                        {
                            // Only RealName is replaced with the dynamic definition's name; Name
                            // keeps the value set from br.RealName() above.
                            RealName = btr.Name;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Dynamic Block, Poin3d, Dynamic Block 2維度
        /// </summary>
        /// <param name="pros"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public T GetDynamicProperty<T>(string pros, T def)
        {
            try
            {
                // A Point3d is assembled from two double properties named with " X" and " Y"
                // suffixes. For example, pros "Position1" reads "Position1 X" and "Position1 Y",
                // each defaulting to 0, with Z fixed at 0; def is not used on this path.
                if (typeof(T) == typeof(Point3d))
                {
                    return (T)(object)new Point3d(GetDynamicProperty<double>(pros + " X", 0), GetDynamicProperty<double>(pros + " Y", 0), 0.0);
                }
                else
                {
                    if (DynamicProperties.ContainsKey(pros))
                    {
                        // The cast unboxes, so it succeeds only when T is exactly the stored type.
                        // Asking for int when a double is stored throws, goes through the catch,
                        // and falls through to def.
                        return (T)DynamicProperties[pros];
                    }
                }
            }
            catch (Exception)
            {
                EDs.Princ("GetDynamicProperty: " + pros + " " + typeof(T)?.ToString() + " / " + DynamicProperties[pros].GetType()?.ToString());
            }

            // Both a missing key and a failed cast end here.
            return def;
        }

        /// <summary>
        /// Tries each name in order and returns the value of the first one present. If the cast on
        /// that first match fails, the method logs and returns def without trying the remaining
        /// names.
        /// </summary>
        public T DynamicProperty<T>(T def, params string[] pross)
        {
            try
            {
                foreach (string pros in pross)
                {
                    if (DynamicProperties.ContainsKey(pros))
                    {
                        object obj = DynamicProperties[pros];
                        return (T)obj;
                    }
                }
            }
            catch (Exception ex)
            {
                EDs.Princ("GetDynamicProperty=" + ex.Message);
            }

            return def;
        }

        /// <summary>
        /// 反轉
        /// </summary>
        public bool IsFlipped(string pros = "Flip")
        {
            // The property is read as short. A value stored as another numeric type fails the cast
            // and yields 0, so the reference counts as not flipped.
            return GetDynamicProperty<short>(pros, 0) == 1;
        }

        public string GetAttribute(string pros, string def)
        {
            if (Attributes.ContainsKey(pros))
            {
                return Attributes[pros];
            }
            else
            {
                return def;
            }
        }

        /// <summary>
        /// Returns "" for null or no tags, and for a single tag that is missing. With two or more
        /// tags, the names from tags.RemoveLast() are tried in order; if none is present, the value
        /// from tags.Last(1) is returned instead of "".
        /// </summary>
        public string Attribute(params string[] tags)
        {
            if (tags == null || tags.Length == 0)
            {
                return "";
            }

            if (tags.Length == 1)
            {
                if (Attributes.ContainsKey(tags[0]))
                {
                    return Attributes[tags[0]];
                }
            }
            else
            {
                foreach (string pros in tags.RemoveLast())
                {
                    if (Attributes.ContainsKey(pros))
                    {
                        return Attributes[pros];
                    }
                }

                return tags.Last(1);
            }

            return "";
        }

        public void Save(DBObject db)
        {
            // Stores ToString() as a single string value with code 1000 in an xrecord named after
            // the runtime type. A subclass therefore writes under its own key and must be read
            // back through the same type.
            eXdata.SetXDictionaryXrecordData(db, GetType().Name, new TypedValue(1000, ToString()));
        }

        public void Read(DBObject cv)
        {
            // Expects the layout written by Save: the first value of the xrecord is parsed. A
            // missing xrecord or an empty string leaves this object unchanged.
            ResultBuffer rb = eXdata.GetXDictionaryXrecordData(cv, GetType().Name);
            if (rb != null)
            {
                string data = rb.AsArray()[0].Value.ToString();
                if (data != "")
                {
                    XmlIOs.ReadXML(this, data);
                }
            }
        }


    }

    public static class InsertExtensions
    {
        /// <summary>
        /// ids must hold at least one id, because ids[0] supplies the database for the transaction.
        /// Ids that are not block references are skipped, so the result can be shorter than ids.
        /// </summary>
        public static List<Insert> ReadInserts(this List<ObjectId> ids, OpenMode om = OpenMode.ForRead)
        {
            var ins = new List<Insert>();
            var tr = ids[0].Database.TransactionManager.StartTransaction();
            using (tr)
            {
                ins = ReadInserts(ids, tr, om);
                tr.Commit();
            }

            return ins;
        }

        /// <summary>
        /// Uses the caller's transaction without committing it, so the caller decides whether to
        /// commit or abort.
        /// </summary>
        public static List<Insert> ReadInserts(this List<ObjectId> ids, Transaction tr, OpenMode om = OpenMode.ForRead)
        {
            var ins = new List<Insert>();
            foreach (var id in ids)
            {
                if (tr.GetObject(id, om) is BlockReference br)
                {
                    ins.Add(new Insert(br));
                }
            }

            return ins;
        }


        public static List<T> ReadInserts<T>(this List<ObjectId> ids, OpenMode om = OpenMode.ForRead) where T : Insert
        {
            var ins = new List<T>();
            var tr = ids[0].Database.TransactionManager.StartTransaction();
            using (tr)
            {
                ins = ReadInserts<T>(ids, tr, om);
                tr.Commit();
            }

            return ins;
        }

        public static List<T> ReadInserts<T>(this List<ObjectId> ids, Transaction tr, OpenMode om = OpenMode.ForRead) where T : Insert
        {
            var ins = new List<T>();
            foreach (var id in ids)
            {
                if (tr.GetObject(id, om) is BlockReference br)
                {
                    // T needs a public constructor taking a BlockReference, or
                    // Activator.CreateInstance throws. That constructor then starts its own
                    // transaction nested inside tr.
                    ins.Add(Activator.CreateInstance(typeof(T), br) as T);
                }
            }

            return ins;
        }
    }
}
