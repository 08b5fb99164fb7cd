/*
 * Adds direction tests and an angle helper to ZwCAD vectors and points. Two vectors are compared
 * by turning them into unit vectors and measuring the distance between their tips from the origin.
 * The point overloads build vectors from point pairs and reuse the vector tests.
 */
using ZwSoft.ZwCAD;

using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
    {
    public static class VectorExtensions
        {
        #region Angles
        /// <summary>
        /// Returns AngleOnPlane measured against a default-constructed Plane.
        /// </summary>
        public static double Angle(this Vector3d v3d)
            {
            return v3d.AngleOnPlane(new ZwSoft.ZwCAD.Geometry.Plane());
            }
        #endregion

        #region Vectors
        /// <summary>
        /// True for parallel vectors pointing either way, e.g. (1,0,0) against (-3,0,0).
        /// </summary>
        public static bool IsCodirectional(this Vector3d v1, Vector3d v2, double tolerance_Percent = 0.01)
            {
            return v1.IsSameTo(v2, tolerance_Percent) || v1.IsReverseTo(v2, tolerance_Percent);
            }

        /// <summary>
        /// The unit tips of opposite vectors lie 2 apart, e.g. (1,0,0) and (-1,0,0). Eq compares
        /// that distance with 2 using tolerance_Percent.
        /// </summary>
        public static bool IsReverseTo(this Vector3d v1, Vector3d v2, double tolerance_Percent = 0.01)
            {
            return (Point3d.Origin + v1.GetNormal()).DistanceTo(Point3d.Origin + v2.GetNormal()).Eq(2, tolerance_Percent);
            }
        /// <summary>
        /// Vectors pointing the same way normalize to the same tip, so their distance is 0, e.g.
        /// (2,0,0) and (5,0,0) both become (1,0,0).
        /// </summary>
        public static bool IsSameTo(this Vector3d v1, Vector3d v2, double tolerance_Percent = 0.01)
            {
            return (Point3d.Origin + v1.GetNormal()).DistanceTo(Point3d.Origin + v2.GetNormal()).Eq(0, tolerance_Percent);
            }

        /// <summary>
        /// Compares the direction from p1 to p2 with the direction from p3 to p4, using the vector
        /// tests above.
        /// </summary>
        public static bool IsCodirectional(this Point3d p1, Point3d p2, Point3d p3, Point3d p4, double tolerance_Percent = 0.01)
            {
            return p1.GetVectorTo(p2).IsCodirectional(p3.GetVectorTo(p4), tolerance_Percent);
            }

        public static bool IsReverseTo(this Point3d p1, Point3d p2, Point3d p3, Point3d p4, double tolerance_Percent = 0.01)
            {
            return p1.GetVectorTo(p2).IsReverseTo(p3.GetVectorTo(p4), tolerance_Percent);
            }
        public static bool IsSameTo(this Point3d p1, Point3d p2, Point3d p3, Point3d p4, double tolerance_Percent = 0.01)
            {
            return p1.GetVectorTo(p2).IsSameTo(p3.GetVectorTo(p4), tolerance_Percent);
            }

        /// <summary>
        /// Rotation by default is in XY plane (counterclockwise)
        /// </summary>
        /// <param name="v3d"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Vector3d RotateBy(this Vector3d v3d, double angle)
            {
            return v3d.RotateBy(angle, Vector3d.ZAxis);
            }
        #endregion
        }
    }
