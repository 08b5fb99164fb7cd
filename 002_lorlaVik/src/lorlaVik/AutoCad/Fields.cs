/*
 * Links attribute text in one block reference to attributes in another through ZwCAD fields.
 * CopyFields collects the source attributes, then, for each non-constant target attribute with a
 * matching tag, attaches a field that shows the source attribute's TextString through its object
 * id. The ObjectId overloads open the target for write and the source for read, then pass both to
 * the BlockReference version.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Linq;

namespace lorlaVik.AutoCad
{
    public static class Fields
    {
        /// <summary>
        /// The text must be open for write inside tr. The field is evaluated before it is attached,
        /// and it is then added to the transaction as a new object.
        /// </summary>
        public static void SetField(this DBText txt, string field, Transaction tr)
        {
            Field f = new Field(field);
            f.Evaluate();
            txt.SetField(f);
            tr.AddNewlyCreatedDBObject(f, true);
        }

        public static  void CopyFields(this Transaction tr, BlockReference br, BlockReference frombr)
        {
            var atrs = new System.Collections.Generic.List<AttributeReference>();
            foreach (ObjectId id in frombr.AttributeCollection)
            {
                if (tr.GetObject(id,OpenMode.ForRead) is AttributeReference atr)
                {
                    atrs.Add(atr);
                }
            }
            // Prints the source tags and then each target tag through EDs.Princ.
            EDs.Princ("atr0.tag=" + string.Join(",", atrs.Select(x => x.Tag)));
            foreach (ObjectId id in br.AttributeCollection)
            {
                // Opens each target attribute for write even on a locked layer, and skips constant
                // attributes.
                if (tr.GetObject(id, OpenMode.ForWrite, false, true) is AttributeReference atr1 && !atr1.IsConstant)
                {
                    EDs.Princ("atr.tag=" + atr1.Tag);
                    // Tags are compared case-insensitively. If several source attributes share a
                    // tag, the first one wins. Targets with no match are left unchanged.
                    AttributeReference atr = atrs.FirstOrDefault(x => x.Tag.ToUpper() == atr1.Tag.ToUpper());
                    if (atr != null)
                    { 
                        atr1.SetField("%<\\AcObjProp Object(%<\\_ObjId " + atr.ObjectId.OldIdPtr.ToString() + ">%).TextString>%", tr);
                    }
                }
            }
        }
        
        public static void CopyFields(this Transaction tr, ObjectId brid, ObjectId frombrid)
        {
            BlockReference br = tr.GetObject(brid, OpenMode.ForWrite, false, true) as BlockReference;
            CopyFields(tr, br,frombrid);
        }

        public static void CopyFields(this Transaction tr, BlockReference br, ObjectId frombrid)
        {
            BlockReference frombr = tr.GetObject(frombrid, OpenMode.ForRead) as BlockReference;
            CopyFields(tr, br, frombr);
        }
    }
}
