/*
 * Measures a closed curve: its bounds, cross length, area, coordinates and centroid. It also
 * measures length and width when the exploded segments form a rectangle. IsRectangle and IsSquare
 * then compare those sides with the area.
 */
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.BaseObjects
{
    public class Boundary
    {
        /// <summary>
        /// Static and shared by every Boundary. Each constructor call with a curve overwrites it
        /// for all instances.
        /// </summary>
        public static double Tolerance = 1e-3;
        public double Length;
        public double Width;
        public double Area;
        public Point3d Centroid = Point3d.Origin;
        public Curve Curve;
        public Point3dCollection Coordinates;
        public Extents3d Extents3d;
        public double CrossLength;

        public Boundary()
        {

        }
        /// <summary>
        /// Bounds.Value throws when the curve has no bounds. When the rectangle test fails, Length
        /// and Width stay zero.
        /// </summary>
        public Boundary(Curve cv, double tol=1e-3)
        {
            Tolerance = tol;
            if (cv != null)
            {
                this.Curve = cv;
                this.Extents3d = cv.Bounds.Value;
                this.CrossLength = Extents3d.CrossLength();
                this.Area = cv.Area;
                this.Coordinates = cv.Coordinates();
                // Segments shorter than Tolerance are dropped before sorting by length, so tiny
                // joins do not spoil the four-side count.
                var cvs = cv.Explode().ToList<Curve>(x => x.Length() > Tolerance).OrderBy(x => x.Length()).ToList();
                // The test needs two equal short sides, two equal long sides and area equal to
                // short times long. For a 10 by 4 rectangle, the sorted sides are 4, 4, 10, 10 and
                // the area is 40 = 4*10, which gives Length 10 and Width 4.
                if (cvs.Count == 4 && cvs[0].Length().Eq(cvs[1].Length(), Tolerance) && 
                    cvs[2].Length().Eq(cvs[3].Length(), Tolerance) && cv.Area.Eq(cvs[0].Length() * cvs[2].Length(), Tolerance))
                {
                    this.Length = cvs.Max(x => x.Length());
                    this.Width = cvs.Min(x => x.Length());
                }
                this.Centroid = cv.Centroid();
            }
        }

        /// <summary>
        /// If the rectangle test failed, Length*Width is zero, so this returns true only when the
        /// area is near zero too.
        /// </summary>
        public bool IsRectangle(double tol=1e-1)
        {
            return (this.Length * this.Width).Eq(this.Area, tol);
        }
        public bool IsSquare(double tol = 1e-1)
        {
            return (this.Length).Eq(this.Width, Boundary.Tolerance) && (this.Length * this.Width).Eq(this.Area, tol);
        }
        /// <summary>
        /// Half the sum of the sides: a 10 by 4 boundary gives 7.
        /// </summary>
        public double Radius { get => 0.5 * (Width + Length) ; }
    }
}
