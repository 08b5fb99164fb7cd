/*
 * Static helpers that work on the CAD host's open documents and block tables. GetOpenFiles and
 * Open go through the application's document manager, and Open reuses an already open drawing
 * before it loads a new one. The thumbnail and preview methods each walk a block table inside one
 * transaction and skip layout and anonymous blocks. They hand each chosen block to Tbls to write
 * an image under bmpPath, then return only the image paths that exist on disk afterwards. The
 * first CrateThumbnail reads a separate drawing named in the registry, while the other two read
 * the current working database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.Windows;


using ZwSoft.ZwCAD.Runtime;
using System.IO.Compression;
using System.Windows.Forms;

//+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
namespace lorlaVik.AutoCad
{
    /// <summary>
    /// DWG 파일을 대상으로 각종 처리를 수행한다.
    /// </summary>
    public class DWGs
    {
        public static List<string> GetOpenFiles()
        {
            List<string> fns = new List<string>();
            // Names come back in the document manager's enumeration order, one per open document.
            foreach (Document doc in Core.Application.DocumentManager)
            {
                fns.Add(doc.Name);
            }
            return fns;
        }
        //현재 열린 DWG 파일을 가리킨다.
        public static Document Open(string DWG, bool silent = true)
        {
            DocumentCollection DocMnr = Core.Application.DocumentManager;
            HostApplicationServices hosts = HostApplicationServices.Current;
            //현재 열린 Document에 새 Document가 있으면 활성화만 해주고 리턴한다.
            foreach (Document doc in DocMnr)
            {
                try
                {
                    // Compares DWG against the path FindFile resolves for this document with exact
                    // string equality, so a path differing only in letter case or separators does
                    // not match and a new document is opened instead.
                    if (DWG == hosts.FindFile(doc.Name, doc.Database, FindFileHint.Default))
                    {
                        EDs.WriteLine("The file was opened\n   " + DWG, "Open DWG file");
                        // The editor line above is always written; the message box shows only when
                        // the document is already active and silent is false, otherwise the
                        // document is just made active.
                        if (DocMnr.MdiActiveDocument == doc)
                        {
                            if (!silent)
                            {
                                MessageBox.Show("The file was opened\n   " + DWG, "Open DWG file");
                            }
                        }
                        else {
                            DocMnr.MdiActiveDocument = doc;
                        }
                        return doc;
                    }
                }
                catch(System.Exception ex)
                {
                    // A failure on one document is logged and the loop moves on to the next
                    // document rather than aborting.
                    EDs.Princ("DWGs.Open: " + ex.Message + "\t" + DWG, "");
                }
            }
            try
            {
                Document doc = DocumentCollectionExtension.Open(DocMnr, DWG, false);
                DocMnr.MdiActiveDocument = doc;

                return doc;
            }
            catch (System.Exception ex)
            {
                EDs.Princ("Error while set MdiActiveDocument: " + ex.Message, "");
            }
            // Reached only when opening or activating the new document threw, so callers must
            // handle a null result.
            return null;
        }

        /// <summary>
        /// 전체 블럭의 Thumbnail을 Bmp 파일로 만든다.
        /// </summary>
        /// <returns></returns>
        public static List<string> CrateThumbnail(string keypath, string kname, string defaultpath, string bmpPath, string filter="")
        {
            List<string> ans = new List<string>();

            //WorkingData의 DWG를 대상으로 생성하는데 만든후 닫을 수 없어서(Close를 했지만 인식하지 못했다)
            //blockname에 지정된 DWG를 Database로 읽어들여서 Thumbnail을 파일로 만든다음 다시 읽지 않는다.
            string blockname = Regs.Get<string>(keypath, kname, defaultpath, RegTFType.YesNo);
            // With no existing drawing at the registry path, an empty list is returned and nothing
            // is read.
            if (!System.IO.File.Exists(blockname))
                return ans;

            // Builds an empty database with no default drawing and no attached document, to be
            // filled by reading the file.
            Database extdb = new Database(false, true);
            // The returned path is deleted once the database has been disposed.
            string tempBPath = Tbls.TryReadFile(extdb, blockname);
            using (Transaction tr = extdb.TransactionManager.StartTransaction())
            {
                BlockTable bltbl = tr.GetObject(extdb.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId id in bltbl)
                {
                    BlockTableRecord record = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                    if (!record.IsLayout && !record.IsAnonymous)
                    {
                        // An empty filter keeps every block; otherwise the match is a
                        // case-insensitive substring, e.g. filter "door" keeps "FRONT_DOOR".
                        if (filter == "" || record.Name.ToUpper().Contains(filter.ToUpper()))
                        {
                            string fn = Tbls.ExtractBlockThumbnail(record.Name, bmpPath, tr, bltbl);
                            // Only images that exist after extraction are listed, so a block whose
                            // extraction wrote nothing is left out of the result.
                            if (System.IO.File.Exists(fn))
                            {
                                ans.Add(fn);
                            }
                        }
                    }
                }
                tr.Commit();
            }
            extdb.Dispose();
            if(System.IO.File.Exists(tempBPath))
                System.IO.File.Delete(tempBPath);
            return ans;
        }

        /// <summary>
        /// DWG에서 주어진 블록이름만 thumbnail을 만든다.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static List<string> CrateThumbnail(List<string> blocknames, string filepath, string bmpPath)
        {
            List<string> ans = new List<string>();
            // Reads block definitions from the current working database rather than from a file.
            Database extdb = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = extdb.TransactionManager.StartTransaction())
            {
                BlockTable bltbl = tr.GetObject(extdb.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId id in bltbl)
                {
                    BlockTableRecord record = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                    // List.Contains is an exact, case-sensitive match, so "Door" does not select a
                    // block named "DOOR".
                    if (!record.IsLayout && !record.IsAnonymous && blocknames.Contains(record.Name))
                    {
                        string fn = Tbls.ExtractBlockThumbnail(record.Name, bmpPath, tr, bltbl);
                        if (System.IO.File.Exists(fn))
                        {
                            ans.Add(fn);
                        }
                    }
                }
                tr.Commit();
            }
            return ans;
        }


        /// <summary>
        /// DWG에서 주어진 블록이름만 thumbnail을 만든다.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static List<string> CratePreview(List<string>blocknames, string filepath, string bmpPath)
        {
            List<string> ans = new List<string>();
            // Same walk as the name-list CrateThumbnail, but each block goes to ExtractPreviewIcon
            // instead of ExtractBlockThumbnail.
            Database extdb = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = extdb.TransactionManager.StartTransaction())
            {
                BlockTable bltbl = tr.GetObject(extdb.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId id in bltbl)
                {
                    BlockTableRecord record = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                    if (!record.IsLayout && !record.IsAnonymous && blocknames.Contains(record.Name))
                    {
                        string fn = Tbls.ExtractPreviewIcon(record.Name, bmpPath, tr, bltbl);
                        if (System.IO.File.Exists(fn))
                        {
                            ans.Add(fn);
                        }
                    }
                }
                tr.Commit();
            }
            return ans;
        }
    }

}
