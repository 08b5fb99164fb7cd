/*
 * Gathers points, lines and curves from the user in the drawing editor. GetPolylinePTS runs a loop
 * that rebuilds JigPolyline after every pick or keyword, so its keywords and base point follow the
 * current point count. Undo, Close, Select and Last change or replace the list. Every run that
 * ends with two or more points is copied into the static SuccessGetPTS, which all calls share and
 * which the Last keyword returns. GetPolygonForSelection turns a picked outline into a closed ring
 * without repeated vertices, and GetPolyline builds a curve from an open pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class JigPolylineExtensions
    {
        public static List<Point3d> GetPolygonForSelection(this Editor ed)
        {
            List<Point3d> polygon = new List<Point3d>();

            return ed.GetPolylinePTS(true).ToCollection().GetPolygonForSelection();
        }

        public static List<Point3d> GetPolygonForSelection(this Point3dCollection pts0)
        {
            List<Point3d> polygon = new List<Point3d>();

            // Fewer than three points cannot form a polygon, so the result is an empty list.
            if (pts0.Count < 3)
            {
                return polygon;
            }

            polygon.Add(pts0[0]);
            for (int i = 1; i < pts0.Count; i++)
            {
                // A point closer than 1e-5 to the last kept point is dropped, so (0,0),
                // (0,0.000001), (1,0) keeps only (0,0) and (1,0).
                if (polygon.Last().DistanceTo(pts0[i]) > 0.00001)
                {
                    
                    polygon.Add(pts0[i]);

                }
            }

            // Input that still has fewer than three distinct points after filtering also gives an
            // empty list.
            if (polygon.Count < 3)
            {
                return new List<Point3d>();
            }

            // The ring is closed by repeating the first point unless the last point already meets
            // it, so a square picked as four corners returns five points.
            if (polygon[0].DistanceTo(polygon.Last()) > 0.000000000001)
            {
                polygon.Add(polygon[0]);
            }

            return polygon;
        }

        public static Line GetLine(this Editor ed)
        {
            PromptPointOptions pp0 = new PromptPointOptions("\nSpecify base point");
            pp0.AllowNone = true;

            var r = ed.GetPoint(pp0);
            if (r.Status != PromptStatus.OK)
            {
                // Cancel, or Enter with no point (allowed by AllowNone), returns null.
                return null;
            }

            Point3d pt0 = r.Value.ToWCS();

            //for UCS
            pp0.Message = "\nSpecify directional point";
            pp0.BasePoint = r.Value;
            pp0.UseBasePoint = true;

            r = ed.GetPoint(pp0);
            if (r.Status != PromptStatus.OK)
            {
                return null;
            }

            Point3d pt1 = r.Value.ToWCS();

            return new Line(pt0, pt1);
        }
        public static List<Point3d> GetPolylinePTS(this Editor ed, bool needclosed = false)
        {
            List<Point3d> pts = new List<Point3d>();

            // The jig gets the same list object, so each redraw sees the points added in the loop.
            JigPolyline jig = new JigPolyline(pts,needclosed);


            PromptResult dr = ed.Drag(jig);

            // The loop goes on only while the user picks a point or a keyword; any other status
            // ends it with the points gathered so far.
            while (dr.Status == PromptStatus.Keyword || dr.Status == PromptStatus.OK)
            {
                if (dr.Status == PromptStatus.Keyword)
                {
                    // Returns the shared static list itself, not a copy, and skips the update at
                    // the end.
                    if (dr.StringResult == "Last" && JigPolylineExtensions.SuccessGetPTS.Count > 1)
                    {
                        return JigPolylineExtensions.SuccessGetPTS;
                    }
                    else if (dr.StringResult == "Undo" && pts.Count > 0)
                    {
                        // Undo on an empty list does nothing and just prompts again.
                        pts.RemoveAt(pts.Count - 1);


                    }
                    else if (dr.StringResult == "Close" && pts.Count > 1)
                    {
                        // Close appends the first point and ends input.
                        pts.Add(pts[0]);
                        break;
                    }
                    else if (dr.StringResult == "Select")
                    {
                        PromptEntityOptions plos = new PromptEntityOptions("\nSelect a polyline");
                        plos.SetRejectMessage("Polyline only");
                        // Passing false accepts Curve and any class derived from it.
                        plos.AddAllowedClass(typeof(Curve), false);
                        PromptEntityResult per0 = ed.GetEntity(plos);
                        if (per0.Status == PromptStatus.OK)
                        {
                            // The selected curve's coordinates replace the list, and input ends.
                            pts = per0.ObjectId.Coordinates().ToList();

                            break;
                        }
                    }
                }
                else
                {
                    pts.Add(jig.dragPoint);
                    if (pts.Count > 1)
                    {
                        EDs.WriteLine("Last length is " + pts.Last().DistanceTo(pts[pts.Count - 2]).ToString(3), "");
                    }
                }

                // A fresh jig picks up the new point count for its prompt, base point and
                // keywords.
                jig = new JigPolyline(pts, needclosed);

                dr = ed.Drag(jig);





            }

            if (pts.Count > 1)
            {
                // A copy is stored, so later changes to the returned list do not change what Last
                // returns.
                JigPolylineExtensions.SuccessGetPTS = new List<Point3d>(pts);

            }
            return pts;
        }

        public static Curve GetPolyline(this Editor ed)
        {
            // Asks for an open pick without the closing preview.
            return ed.GetPolylinePTS().ToCollection().FromVertexs();
        }



        /// <summary>
        /// Static state shared by every editor and call, and read by JigPolyline to decide whether
        /// to offer Last.
        /// </summary>
        public static List<Point3d> SuccessGetPTS = new List<Point3d>();
    }
}
