/*
 * Builds Matrix3d transforms from points, angles and vectors: plain displacement, mirroring across
 * a line, and rotation about the Z axis combined with scaling and displacement. The combined
 * matrices are assembled with PostMultiplyBy, so the rightmost factor, the displacement, acts on a
 * point first, then the rotation, then the scaling.
 */
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad;

public static class Matrix3dExtensions
{
    /// <summary>
    /// このベクトルの大きさだけ移動させる。
    /// </summary>
    /// <param name="v3d"></param>
    /// <returns></returns>
    public static Matrix3d GetMove(this Vector3d v3d) => Matrix3d.Displacement(v3d);

    /// <summary>
    /// 点を通り、角度aの方向の線で鏡像。角度が0の場合は、X軸に平行な線
    /// </summary>
    /// <param name="pt"></param>
    /// <param name="a"></param>
    /// <returns></returns>
    public static Matrix3d GetMirror(this Point3d pt, double a = 0d)
        => pt.GetMirror(pt.Polar(a, 1e10));

    public static Matrix3d GetMirror(this Point3d pt, Point3d pt2)
        => Matrix3d.Mirroring(new Line3d(pt, pt2));

    /// <summary>
    /// A point is first moved by pt's position vector, then rotated about Z around pt. With pt
    /// (10,0) and a = π/2, the point (1,0) goes to (11,0) and then to (10,1).
    /// </summary>
    public static Matrix3d GetMoveRotate(this Point3d pt, double a)
        => Matrix3d.Rotation(a, Vector3d.ZAxis, pt).PostMultiplyBy(Matrix3d.Displacement(pt.GetAsVector()));

    public static Matrix3d GetMoveRotateScale(this Point3d pt, double a, double sc)
        => Matrix3d.Scaling(sc, pt)
            .PostMultiplyBy(Matrix3d.Rotation(a, Vector3d.ZAxis, pt)
                .PostMultiplyBy(Matrix3d.Displacement(pt.GetAsVector())));

    /// <summary>
    /// The displacement runs from the first point to pt, so that point lands on pt and then stays
    /// there during the rotation around pt.
    /// </summary>
    public static Matrix3d GetMoveRotate(this Point3d from, Point3d pt, double a)
        => Matrix3d.Rotation(a, Vector3d.ZAxis, pt).PostMultiplyBy(Matrix3d.Displacement(from.GetVectorTo(pt)));
}
