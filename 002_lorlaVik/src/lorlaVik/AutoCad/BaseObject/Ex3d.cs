/*
 * Wraps an Extents3d and computes, once in the constructor, its edge lines, corner and side
 * points, center, and height and width, so callers can read them as properties. CrossP tests those
 * edge lines against other lines.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObject
{
    public class Ex3d
    {
        /// <summary>
        /// Every derived property is a snapshot taken here. Setting Extents3d later does not
        /// refresh them. Center and MiddleCenter come from the same call, so they start out equal.
        /// </summary>
        public Ex3d(Extents3d e3d)
        {
            this.Extents3d = e3d;
            Ln3dList = e3d.ToLn3dList();
            Center = e3d.MiddleCenter();
            Point3dCollection = e3d.CoordinatesFull();
            MinPoint = e3d.MinPoint;
            MaxPoint = e3d.MaxPoint;
            TopLeft = e3d.TopLeft();
            TopRight = e3d.TopRight();
            TopCenter = e3d.TopCenter();
            MiddleLeft = e3d.MiddleLeft();
            MiddleRight = e3d.MiddleRight();
            MiddleCenter = e3d.MiddleCenter();
            BottomLeft = e3d.BottomLeft();
            BottomRight = e3d.BottomRight();
            BottomCenter = e3d.BottomCenter();
            Height = e3d.Height();
            Width = e3d.Width();
        }

        public List<Ln3d> Ln3dList { get; set; }
        public List<Point3d> Point3dCollection { get; set; }
        public Point3d Center { get; set; }
        public Point3d MinPoint { get; set; }
        public Point3d MaxPoint { get; set; }
        public Point3d TopLeft { get; set; }
        public Point3d TopRight { get; set; }
        public Point3d TopCenter { get; set; }
        public Point3d MiddleLeft { get; set; }
        public Point3d MiddleRight { get; set; }
        public Point3d MiddleCenter { get; set; }
        public Point3d BottomLeft { get; set; }
        public Point3d BottomRight { get; set; }
        public Point3d BottomCenter { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public Extents3d Extents3d { get; set; }

        /// <summary>
        /// Passes the intersect mode straight to the Ln3dList extension. The default OnBothOperands
        /// counts only crossings that lie on both sets of lines as given, without extending them.
        /// </summary>
        public bool CrossP(List<Ln3d> thatlns, Intersect it = Intersect.OnBothOperands)
        {
            return Ln3dList.CrossP(thatlns, it);
        }
    }
}
