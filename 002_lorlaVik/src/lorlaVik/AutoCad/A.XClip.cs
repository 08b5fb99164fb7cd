using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.DatabaseServices.Filters;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Clips block references with a spatial filter kept under ACAD_FILTER/SPATIAL in the
    /// reference's extension dictionary.
    /// </summary>
    public static class XClips
    {
        /// <summary>
        /// Works inside the caller's transaction and does not commit. br must already be open for
        /// write, because the extension dictionary may be created here.
        /// </summary>
        public static void CreateXclip(this BlockReference br, Transaction tr, Curve pl)
        {
            //Start with a LWPolyline curve called 'pl'
            var pts = Curves.DividePts(pl, 0.1, 10);
            //Ensure the geometry is in the same coordinate system as the block reference
            for (int i = 0; i < pts.Count; i++)
            {
                // The filter boundary is read in the block's own coordinates. Without this step
                // the clip would only line up for a block inserted at the origin with no rotation
                // or scale.
                pts[i] = pts[i].TransformBy(br.BlockTransform.Inverse());
            }

            //The Clip boundary is a Point2dCollection, so convert Point3dCollection to 2d and apply to filter
            Point2dCollection pts2d = pts.To2d();
            // Normal along Z, zero elevation, zero front and back clip distances; the last
            // argument enables the filter.
            SpatialFilterDefinition sfd = new SpatialFilterDefinition(pts2d, Vector3d.ZAxis, 0.0, 0.0, 0.0, true);
            SpatialFilter sf = new SpatialFilter();
            sf.Definition = sfd;

            //Open the extension dictionary, create one if missing
            if (br.ExtensionDictionary == ObjectId.Null)
            {
                // This overload never upgrades br, so a reference opened for read fails here.
                br.CreateExtensionDictionary();
            }
            // Opening on a locked layer is allowed, so blocks on locked layers can still be
            // clipped.
            var extDict = tr.GetObject(br.ExtensionDictionary, OpenMode.ForWrite, false, true) as DBDictionary;
            //If dictionary already has a Spatial Filter, replace the existing SpatialFilter entry
            if (extDict.Contains("ACAD_FILTER"))
            {
                var filtDict = tr.GetObject(extDict.GetAt("ACAD_FILTER"), OpenMode.ForWrite, false, true) as DBDictionary;
                if (filtDict.Contains("SPATIAL"))
                {
                    // Only one SPATIAL entry is kept; a new clip replaces the previous one instead
                    // of combining with it.
                    filtDict.Remove("SPATIAL");
                }
                filtDict.SetAt("SPATIAL", sf);
            }
            else //If the extension dictionary doesn't have a Spatial Filter entry, create a new dictionary and a subentry for ACAD_FILTER
            {
                DBDictionary filter = new DBDictionary();
                // SetAt gives the new dictionary an owner in the database. The transaction is told
                // about it only after that.
                extDict.SetAt("ACAD_FILTER", filter);
                tr.AddNewlyCreatedDBObject(filter, true);

                //Add the actual spatial filter object to this subdictionary
                filter.SetAt("SPATIAL", sf);
            }

            //Finally, add the spatial filter to the database
            tr.AddNewlyCreatedDBObject(sf, true);
        }

        /// <summary>
        /// Uses its own transaction on the active document and commits. br comes from elsewhere and
        /// must already be open for write.
        /// </summary>
        public static void CreateXclip(this BlockReference br, Curve pl)
        {
            using(var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                CreateXclip(br, tr, pl);
                tr.Commit();
            }
        }

        /// <summary>
        /// The points are in world coordinates. pts0 is rewritten in place, so the caller's
        /// collection holds block-space points afterwards.
        /// </summary>
        public static void CreateXclip(this ObjectId id, Point3dCollection pts0)
        {
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                //Ensure the geometry is in the same coordinate system as the block reference
                for (int i = 0; i < pts0.Count; i++)
                {
                    pts0[i] = pts0[i].TransformBy(br.BlockTransform.Inverse());
                }

                //The Clip boundary is a Point2dCollection, so convert Point3dCollection to 2d and apply to filter
                Point2dCollection pts2d = pts0.To2dCollection();
                SpatialFilterDefinition sfd = new SpatialFilterDefinition(pts2d, Vector3d.ZAxis, 0.0, 0.0, 0.0, true);
                SpatialFilter sf = new SpatialFilter();
                sf.Definition = sfd;

                //Open the extension dictionary, create one if missing
                if (br.ExtensionDictionary == ObjectId.Null)
                {
                    // The reference was opened for read. It is upgraded only while the dictionary
                    // is created, then returned to read.
                    br.UpgradeOpen();
                    br.CreateExtensionDictionary();
                    br.DowngradeOpen();
                }
                var extDict = tr.GetObject(br.ExtensionDictionary, OpenMode.ForWrite, false, true) as DBDictionary;
                //If dictionary already has a Spatial Filter, replace the existing SpatialFilter entry
                if (extDict.Contains("ACAD_FILTER"))
                {
                    var filtDict = tr.GetObject(extDict.GetAt("ACAD_FILTER"), OpenMode.ForWrite, false, true) as DBDictionary;
                    if (filtDict.Contains("SPATIAL"))
                    {
                        filtDict.Remove("SPATIAL");
                    }
                    filtDict.SetAt("SPATIAL", sf);
                }
                else //If the extension dictionary doesn't have a Spatial Filter entry, create a new dictionary and a subentry for ACAD_FILTER
                {
                    DBDictionary filter = new DBDictionary();
                    extDict.SetAt("ACAD_FILTER", filter);
                    tr.AddNewlyCreatedDBObject(filter, true);

                    //Add the actual spatial filter object to this subdictionary
                    filter.SetAt("SPATIAL", sf);
                }
                // Registered after both SetAt calls, so the filter already has its owner when the
                // transaction takes it over.
                tr.AddNewlyCreatedDBObject(sf, true);

                tr.Commit();
            }
        }
    }
}
