/*
 * Orders CAD objects and points by area, distance or position, and formats DataTable contents as
 * tab-separated text. Most sorters reorder the caller's collection in place with a pairwise swap
 * loop. Nearest instead builds a new ordered collection, and the single-result helpers scan once
 * for an extreme value. The text helpers join cells with tabs and rows with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using System.Data;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// 排序
    /// </summary>
    public static class Sorts
    {
        /// <summary>
        /// 面积排序
        /// </summary>
        public static void LargestFirst(DBObjectCollection objs)
        {
            // Moves only the object with the largest Area() to the front, and the rest keep their
            // relative order. Ties keep the earlier one, so areas [2,5,3,5] become [5,2,3,5].
            if (objs.Count > 1)
            {
                double dda = objs[0].Area();
                DBObject obj = objs[0];
                foreach (DBObject dBObject in objs)
                {
                    double dda1 = dBObject.Area();
                    if (dda1 > dda)
                    {
                        dda = dda1;
                        obj = dBObject;
                    }
                }
                objs.Remove(obj);
                objs.Insert(0, obj);
            }
        }

        /// <summary>
        /// 点到boundobj距离排序
        /// </summary>
        public static void Near(Point3d p, DBObjectCollection dbs)
        {
            // Sorts in place by distance from p to each curve's closest point, nearest first.
            // Every item must be a Curve or the null cast throws.
            if (dbs.Count < 2) return;
            for (int i = 0; i < dbs.Count - 1 ; i++)
            {
                for (int j = i + 1; j < dbs.Count; j++)
                {
                    var c = dbs[j] as Curve;
                    var a = dbs[i] as Curve;
                    if (p.DistanceTo(a.GetClosestPointTo(p, false)) > p.DistanceTo(c.GetClosestPointTo(p, false)))
                    {
                        DBObject dBObject = dbs[i];
                        dbs[i] = dbs[j];
                        dbs[j] = dBObject;
                    }
                }
            }
        }

        /// <summary>
        /// 返回表格内容的文本
        /// </summary>
        public static string ContentToString(DataTable datas)
        {
            List<string> lss = new List<string>();
            for (int i = 0; i < datas.Rows.Count; i++)
            {
                List<string> lsrows = new List<string>();
                for (int j = 0; j < datas.Columns.Count; j++)
                {
                    // Null cells become empty text, and each row becomes one tab-joined line.
                    lsrows.Add(datas.Rows[i][j] != null ? datas.Rows[i][j].ToString() : "");
                }
                lss.Add(String.Join("\t", lsrows.ToArray()));
            }
            return String.Join("\n", lss.ToArray());
        }
        public static string CaptionToString(DataTable datas)
        {
            List<string> lss = new List<string>();
            for (int j = 0; j < datas.Columns.Count; j++)
            {
                // Uses Caption, giving a header line in the same tab format as ContentToString.
                lss.Add(datas.Columns[j].Caption);
            }
            return String.Join("\t", lss.ToArray());
        }

        public static string ToString(List<List<string>> datas)
        {
            List<string> lss = new List<string>();
            foreach (List<string> lsrows in datas)
            {
                lss.Add(String.Join("\t", lsrows.ToArray()));
            }
            return String.Join("\n", lss.ToArray());
        }

        /// <summary>
        /// 按x y从上到下排序
        /// </summary>
        public static void Sort_X_Y(ref Point3dCollection pts)
        {
            
            // Orders by Y descending, then X ascending when Y is exactly equal, with no tolerance.
            // Example: (0,1),(5,2),(3,2) becomes (3,2),(5,2),(0,1).
            for (int i = 0; i < pts.Count - 1; i +=1)
            {
                for (int j = i + 1; j < pts.Count; j += 1)
                {
                    if (pts[i].Y == pts[j].Y)
                    {
                        if (pts[i].X > pts[j].X)
                        {
                            var tep = pts[i];
                            pts[i] = pts[j];
                            pts[j] = tep;
                        }
                    }
                    else if (pts[i].Y < pts[j].Y)
                    {
                        var tep = pts[i];
                        pts[i] = pts[j];
                        pts[j] = tep;
                    }
                }
            }
        }


        /// <summary>
        /// 将 inputpts 按到basepoint距离从远到近排序
        /// </summary>
        public static Point3dCollection MostFar(Point3d bspt, Point3dCollection inputpts)
        {
            // pts is the same object as inputpts, so the input is sorted in place, farthest first,
            // and then returned.
            Point3dCollection pts = inputpts;
            for (int i = 0; i < pts.Count - 1; i += 1)
            {
                for (int j = i + 1; j < pts.Count; j += 1)
                {
                    if (bspt.DistanceTo(pts[i]) < bspt.DistanceTo(pts[j]))
                    {
                        var tep = pts[i];
                        pts[i] = pts[j];
                        pts[j] = tep;
                    }
                }
            }
            return pts;
        }
        
        public static Point3dCollection Nearest(this Point3d bspt, Point3dCollection inputpts)
        {
            Point3dCollection pts = inputpts;
            // Returns a new collection ordered nearest first; an empty input is returned as is.
            if(pts.Count>0)
                return new Point3dCollection(inputpts.ToList().OrderBy(a => a.DistanceTo(bspt)).ToArray());
            return pts;
        }

        public static Point3d NearestPoint(this Point3d bspt, Point3dCollection inputpts)
        {
            // Needs at least one point, because indexing an empty result throws.
            return bspt.Nearest(inputpts)[0];
        }


        public static Point3d MostfarPoint(Point3d bspt, Point3dCollection inputpts)
        {
            // Reads index 0 first, so an empty collection throws; on equal distances the earlier
            // point wins.
            Point3d point3D = inputpts[0];
            if (inputpts.Count > 1)
            {
                double dd = point3D.DistanceTo(bspt);
                for (int i = 1; i < inputpts.Count; i++)
                {
                    if (inputpts[i].DistanceTo(bspt) > dd)
                    {
                        point3D = inputpts[i];
                        dd = inputpts[i].DistanceTo(bspt);
                    }
                }
            }
            return point3D;
            
        }
        public static DBObject NearestCenterPoint(Point3d bspt, DBObjectCollection dbs)
        {
            DBObject dBObject = null;
            Point3d point3D;
            double dd;
            // Returns null for an empty collection and the sole item for one entry. Otherwise it
            // compares distances from bspt to Coords.MidPoint of each entity's Bounds, which must
            // be present.
            if (dbs.Count > 0)
            {
                dBObject = dbs[0];
                if (dbs.Count == 1)
                {
                    return dBObject;
                }
                point3D = Coords.MidPoint((dBObject as Entity).Bounds.Value);
                dd = point3D.DistanceTo(bspt);
                
                for (int i = 1; i < dbs.Count; i++)
                {
                    point3D = Coords.MidPoint((dbs[i] as Entity).Bounds.Value);
                    double dd1 = point3D.DistanceTo(bspt);
                    if (dd1 < dd)
                    {
                        dBObject = dbs[i];
                        dd = dd1;
                    }
                }
            }
            return dBObject;
        }
    }
}
