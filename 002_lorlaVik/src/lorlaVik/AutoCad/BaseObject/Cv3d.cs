/*
 * Plain geometry records for curves. Cv3d holds the shared point, length and coordinate fields.
 * Cc3d adds a center and radius and leaves the base fields unset. Arc3d fills everything from
 * three points through ZwCAD's CircularArc3d.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObject
{
    public class Cv3d
    {
        public List<Point3d> Coordinates { get; set; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double Length { get; set; }
        public Point3d MidPoint { get; set; }
    }

    public class Cc3d : Cv3d
    {
        /// <summary>
        /// Only Center and Radius are set, so Coordinates stays null and the inherited points keep
        /// their default origin value with Length zero.
        /// </summary>
        public Cc3d(Point3d c, double r)
        {
            this.Center = c;
            this.Radius = r;
        }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
    }

    public class Arc3d : Cv3d
    {
        /// <summary>
        /// The arc runs through p1, p2 and p3, but Coordinates keeps only p1 and p3. Length is the
        /// straight start-to-end distance, not the arc length, and MidPoint is taken between p1 and
        /// p2.
        /// </summary>
        public Arc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            this.StartPoint = p1;
            this.EndPoint = p3;
            this.Coordinates = new List<Point3d>() { StartPoint, EndPoint };
            var arc = new CircularArc3d(p1, p2, p3);
            this.Radius = arc.Radius;
            StartAngle = arc.StartAngle;
            EndAngle = arc.EndAngle;
            MidPoint = p1.MidPointTo(p2, 0.5);
            Length = this.StartPoint.DistanceTo(this.EndPoint);
        }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }
}
