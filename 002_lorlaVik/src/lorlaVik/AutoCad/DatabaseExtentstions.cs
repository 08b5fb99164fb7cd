/*
 * Helpers for a CAD drawing database: copying entities between or within drawings, reading
 * layouts, and getting a drawing by file name. Clone and GetLayoutName each open their own
 * transaction and commit it before returning. Start only hands back a new transaction, and the
 * caller must commit and dispose it. The two open helpers first search the documents already open
 * in the application. They use the out flag to tell the caller whether the result belongs to an
 * open document or was newly created.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.EditorInput;
namespace lorlaVik.AutoCad
{
    public static class DatabaseExtentstions
    {
        /// <summary>
        /// Copies cids from source into db's current space and moves each copy by the given
        /// matrices, using the extension Transforms. When both databases are the same it uses
        /// DeepCloneObjects. Otherwise it uses WblockCloneObjects, where
        /// DuplicateRecordCloning.Ignore keeps any same-named symbol records that already exist in
        /// db. The IdMapping links each source id to its clone. Only clones that open as Entity are
        /// transformed and returned, so non-entity ids are left out of the result.
        /// </summary>
        public static ObjectIdCollection Clone(this ObjectIdCollection cids, Database source, Database db, params Matrix3d[] m3ds)
        {
            var ids = new ObjectIdCollection();
            bool issame = db == source;
            var map = new IdMapping();
            var mId = db.CurrentSpaceId;
           
            using (var trans = db.TransactionManager.StartTransaction())
            {
                if (issame)
                {
                    db.DeepCloneObjects(cids, mId, map, false);
                }
                else
                {
                    source.WblockCloneObjects(cids, mId, map, DuplicateRecordCloning.Ignore, false);
                }
                foreach (ObjectId id in cids)
                {
                    if (map.Contains(id))
                    {
                        // Clones are not opened if they are erased, but they are opened even on a
                        // locked layer, so that the transform can still be written.
                        var e = trans.GetObject(map[id].Value, OpenMode.ForWrite, false, true) as Entity;
                        if (e != null)
                        {
                            e.Transforms(m3ds);
                            ids.Add(map[id].Value);
                        }
                    }
                }
                // Committing the transaction is what keeps the transformed clones; if it is
                // skipped, the writes are rolled back when the transaction is disposed.
                trans.Commit();
            }
            return ids;
        }

        public static Transaction Start(this Database db)
        {
            return db.TransactionManager.StartTransaction();
        }

        public static ObjectId ModelSpaceId(this Database Db)
        {
            return SymbolUtilityServices.GetBlockModelSpaceId(Db);
        }

        public static List<string> GetLayoutName(this Database db)
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var dictionaryLayout = (DBDictionary)trans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
                foreach (DBDictionaryEntry entry in dictionaryLayout)
                {
                    ObjectId layoutObjId = entry.Value;
                    Layout layout = trans.GetObject(layoutObjId, OpenMode.ForRead) as Layout;
                    dic.Add(layout.LayoutName, layout.TabOrder);
                }
                trans.Commit();
            }
            // Sorting by TabOrder gives the names in the order their tabs appear, not the order
            // they are stored in the dictionary.
            return dic.OrderBy(x => x.Value).Select(x => x.Key).ToList();
        }
        /// <summary>
        /// The name check is an exact string comparison, so a path written in a different form will
        /// not match an open document. If nothing matches, the file is read into a new Database
        /// that has no document, built without a default drawing and opened with read/write
        /// sharing. It is not part of any open document.
        /// </summary>
        public static Database OpenDwgFile(this DocumentCollection dc,string filename,out bool wasOpened)
        {
            foreach (Document doc in ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (doc.Name == filename)
                {
                    wasOpened = true;
                    return doc.Database;
                }
            }

            Database db = new Database(false, true);
            db.ReadDwgFile(filename, FileOpenMode.OpenForReadAndAllShare, true, null);

            wasOpened = false;
            return db;
        }

        /// <summary>
        /// If no open document has exactly this name, the file is opened as a new document through
        /// the application's document manager, and wasOpened is set to false.
        /// </summary>
        public static Document OpenFile(this DocumentCollection dc,string filename, out bool wasOpened)
        {
            foreach (Document doc in ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (doc.Name == filename)
                {
                    wasOpened = true;
                    return doc;
                }
            }

            wasOpened = false;
            return ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.Open(filename, false);
        }

    }
}
