/*
 * Extension helpers for axis-aligned Extents3d boxes: they derive named points, sizes and corner
 * lists, build shifted, padded, squared or intersected boxes, test containment and segment
 * crossing, and create labelled outline entities. Results come from MinPoint and MaxPoint, with
 * the point helpers feeding the builders: GetSquare uses MiddleCenter, InsideP uses TopLeft,
 * BottomRight and Center, and GetOffsetScale uses Radius. Helpers that build a point with new set
 * Z to 0, while TopRight and BottomLeft return MaxPoint and MinPoint with their own Z. No static
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Exception = System.Exception;

namespace lorlaVik.AutoCad;

public static class ExtentsExtensions
{
    /// <summary>
    /// Extentsの位置を変える
    /// </summary>
    /// <param name="p"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    public static Extents3d Move(this Extents3d p, double x = 0, double y = 0, double z = 0)
        => new(p.MinPoint.Move(x, y, z), p.MaxPoint.Move(x, y, z));

    /// <summary>
    /// Both corners get the same shift, so the size of the box is kept.
    /// </summary>
    public static Extents3d Move(this Extents3d p, Vector3d v3d)
        => new(p.MinPoint.Move(v3d), p.MaxPoint.Move(v3d));

    /// <summary>
    /// Each corner gets the displacement defined by p1 and p2, so again only the position changes.
    /// </summary>
    public static Extents3d Move(this Extents3d p, Point3d p1, Point3d p2)
        => new(p.MinPoint.Move(p1, p2), p.MaxPoint.Move(p1, p2));

    /// <summary>
    /// Returns true as soon as CrossP reports a hit between any segment of the path through pts and
    /// any segment of the box walk built below.
    /// </summary>
    public static bool InsideP(this Extents3d ext1, IEnumerable<Point3d> pts)
    {
        // The walk MaxPoint, TopLeft, MinPoint, BottomRight, MaxPoint covers the four edges, then
        // Center and MinPoint run back along the diagonal, giving six segments to test.
        var pts1 = new List<Point3d>
        {
            ext1.MaxPoint,
            TopLeft(ext1),
            ext1.MinPoint,
            BottomRight(ext1),
            ext1.MaxPoint,
            Center(ext1),
            ext1.MinPoint
        };
        var pts2 = pts.ToList();
        // An empty or single-point input has no segment, so it is reported as not crossing.
        if (pts2.Count < 2) return false;
        // Consecutive points form segments, and pts is an open path whose last and first points
        // are not joined; for n points, at most 6 × (n − 1) pairs are checked.
        for (var i = 0; i < pts1.Count - 1; i++)
        for (var j = 0; j < pts2.Count - 1; j++)
        {
            // The crossing point itself is discarded; only the yes/no answer is used.
            if (Intersect2dExtension.CrossP(pts1[i], pts1[i + 1], pts2[j], pts2[j + 1], out _) )
                return true;
        }

        return false;
    }

    /// <summary>
    /// 四角に適用
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Extents3d GetSquare(this Extents3d ext) =>
        new(MiddleCenter(ext).Move(-0.5 * Math.Max(ext.Width(), ext.Height()),
                -0.5 * Math.Max(ext.Width(), ext.Height())),
            MiddleCenter(ext).Move(0.5 * Math.Max(ext.Width(), ext.Height()),
                0.5 * Math.Max(ext.Width(), ext.Height())));

    /// <summary>
    /// Grows the box by d on each side in X and Y, so d = 2 turns a 10×4 box into 14×8; a negative
    /// d shrinks it.
    /// </summary>
    public static Extents3d GetOffset(this Extents3d ext, double d)
        => new(ext.MinPoint.Move(-d,-d), ext.MaxPoint.Move(d, d));

    /// <summary>
    /// The padding is relative to Radius: a 10×20 box has Radius 15, so the default factor 0.1 adds
    /// 1.5 on each side and gives 13×23.
    /// </summary>
    public static Extents3d GetOffsetScale(this Extents3d ext, double d = 0.1) => GetOffset(ext, d*ext.Radius());
    
    /// <summary>
    /// Converts the collection through ToList and reuses the IEnumerable overload, so the same
    /// crossing rules apply.
    /// </summary>
    public static bool InsideP(this Extents3d ext1, Point3dCollection pts) => InsideP(ext1, pts.ToList());

    /// <summary>
    ///     Extentsの幅を返す。
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static double Width(this Extents3d ext) => ext.MaxPoint.X - ext.MinPoint.X;

    /// <summary>
    ///     Extentsの高さを返す。
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static double Height(this Extents3d ext) => ext.MaxPoint.Y - ext.MinPoint.Y;

    /// <summary>
    ///     Extentsの幅を返す。
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static double Width(this Extents2d ext) => ext.MaxPoint.X - ext.MinPoint.X;

    /// <summary>
    ///     Extentsの高さを返す。
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static double Height(this Extents2d ext) => ext.MaxPoint.Y - ext.MinPoint.Y;

    /// <summary>
    ///     Intersectを行い、交差している要素を返す。
    /// </summary>
    /// <param name="e3d"></param>
    /// <param name="objs"></param>
    /// <returns></returns>
    public static List<ObjectId> GetObjectInside(this Extents3d e3d, params object[] objs)
        => Curs.Editor.SelectCrossingPolygon(e3d, objs);

    /// <summary>
    /// Alias for CreateMarkup with the same defaults.
    /// </summary>
    public static List<Entity> Markup(this Extents3d e3d, string str = null, string extra = null,
        double heightScale = 0.05,
        double heightScale_extra = 0.75)
        => e3d.CreateMarkup(str, extra, heightScale, heightScale_extra);

    /// <summary>
    /// Labels the box with its size divided by scale: a 1200×800 box with scale 100 and format
    /// "0.##" gives "12x8". ToString(dec) follows the current culture, so the decimal separator
    /// depends on it.
    /// </summary>
    public static List<Entity> MarkupWH(this Extents3d e3d, double scale = 1, string extra = null,
        double heightScale = 0.05,
        double heightScale_extra = 0.75, string dec = "0.##")
        => e3d.CreateMarkup((e3d.Width() / scale).ToString(dec) + "x" + (e3d.Height() / scale).ToString(dec), extra,
            heightScale, heightScale_extra);

    /// <summary>
    ///     Extentsの四隅にmarkupを返す。markup＝元のextent + 名前付け
    /// </summary>
    /// <param name="e3d"></param>
    /// <param name="str">名前</param>
    /// <param name="extra">名前の下に、追加の文字を記入する</param>
    /// <param name="heightScale">全体的な高さをextentのy軸に対して、スケールする</param>
    /// <param name="heightScale_extra">extraの文字の大きさは、高さstrに対する量</param>
    /// <returns></returns>
    public static List<Entity> CreateMarkup(this Extents3d e3d, string str = null, string extra = null,
        double heightScale = 0.05,
        double heightScale_extra = 0.75)
    {
        // The outline polyline is added first, so the list always holds at least one entity even
        // without text.
        var d = new List<Entity>();
        var pol = e3d.ToPolyline(true);
        d.Add(pol);
        // Null and empty labels both skip the text, and extra is only looked at when str is
        // present.
        if (str != null && str != "")
        {
            var text = new DBText();
            // Text height follows the box height: heightScale 0.05 on a box 200 high gives 10. The
            // 1E-05 floor keeps the height positive when the box is flat or has a negative height.
            text.Height = Math.Max(1E-05, heightScale * e3d.Height());
            text.TextString = str;
            // The label is anchored at the bottom-left corner.
            text.Position = e3d.MinPoint;
            d.Add(text);
            if (extra != null && extra != "")
            {
                // The clone carries over the position and other text settings, so only the height,
                // string and offset need to change.
                text = text.Clone() as DBText;
                text.Height *= heightScale_extra;
                text.TextString = extra;
                // Drops the second line by 1.2 times its own height: with a main height of 10, the
                // extra text is 7.5 high and moves down 9.
                text.Move(0, -1.2 * text.Height);
                d.Add(text);
            }
        }

        // The texts are only created in memory here; no database is touched in this method.
        return d;
    }

    /// <summary>
    /// Width × Height in X and Y only; the result is negative when exactly one of the two is
    /// negative.
    /// </summary>
    public static double Area(this Extents3d ext) => Width(ext) * Height(ext);

    /// <summary>
    ///     width and height が公差以上かどうか
    /// </summary>
    /// <param name="ext"></param>
    /// <param name="tol"></param>
    /// <returns></returns>
    public static bool HasValue(this Extents3d ext, double tol = 1e-5) => Height(ext) > tol && Width(ext) > tol;

    /// <summary>
    ///     width and height が公差以内で等しいかどうか
    /// </summary>
    /// <param name="ext"></param>
    /// <param name="tol"></param>
    /// <returns></returns>
    public static bool IsSquared(this Extents3d ext, double tol = 0.001) => Height(ext).Eq(Width(ext), tol);

    /// <summary>
    ///     width and height が公差以上かどうか
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static bool HasWidthHeight(this Extents3d ext, double tol = 1e-5) => Height(ext) > tol && Width(ext) > tol;

    /// <summary>
    ///     width or height が公差以上かどうか
    /// </summary>
    /// <param name="ext"></param>
    /// <param name="tol"></param>
    /// <returns></returns>
    public static bool HasWidthOrHeight(this Extents3d ext, double tol = 1e-5) => Height(ext) > tol || Width(ext) > tol;

    /// <summary>
    ///     Extentsの平均の長さ
    /// </summary>
    /// <param name="e3d"></param>
    /// <returns></returns>
    public static double Average(this Extents3d e3d) => 0.5 * (e3d.Width() + e3d.Height());

    /// <summary>
    /// Half the sum of width and height, the same value as Average; a 10×20 box gives 15.
    /// </summary>
    public static double Radius(this Extents3d e3d) => 0.5 * (e3d.Width() + e3d.Height());


    /// <summary>
    /// Length of the full diagonal between the corners, including any Z difference, since
    /// DistanceTo measures in 3D.
    /// </summary>
    public static double CrossLength(this Extents3d e3d) => e3d.MinPoint.DistanceTo(e3d.MaxPoint);

    /// <summary>
    /// The receiver is the inner box: the result is true when ext lies within extother in X and Y.
    /// Shared edges count as inside and Z is ignored.
    /// </summary>
    public static bool Inside(this Extents3d ext, Extents3d extother)
    {
        if (extother.MinPoint.X <= ext.MinPoint.X && extother.MinPoint.Y <= ext.MinPoint.Y &&
            extother.MaxPoint.X >= ext.MaxPoint.X && extother.MaxPoint.Y >= ext.MaxPoint.Y)
            return true;
        return false;
    }

    /// <summary>
    /// Inclusive X–Y test: a point on the border counts as inside, and Z is not checked.
    /// </summary>
    public static bool Inside(this Point3d ext, Extents3d extother)
    {
        if (extother.MinPoint.X <= ext.X && extother.MinPoint.Y <= ext.Y &&
            extother.MaxPoint.X >= ext.X && extother.MaxPoint.Y >= ext.Y)
            return true;
        return false;
    }

    /// <summary>
    /// The overlap of the two boxes is computed through NetTopologySuite polygons rather than by
    /// comparing coordinates.
    /// </summary>
    public static Extents3d Intersect(this Extents3d e3d, Extents3d byE3d)
    {
        var pOut = e3d.ToPolygon();
        var pIn = byE3d.ToPolygon();
        // Only a polygon result with positive area is used. Boxes that merely touch along an edge
        // or at a corner give a line or point result, which falls through to the default.
        if (pOut.Intersection(pIn) is NetTopologySuite.Geometries.Polygon p && p.Area > 0)
        {
            var pol = p.ToPolyline(1e-05, 0.0001);
            if (pol.Bounds.HasValue) return pol.Bounds.Value;
        }

        // A default-constructed Extents3d is returned when there is no overlap with area.
        return new Extents3d();
    }

    /// <summary>
    /// Edge midpoints in the order left, top, right, bottom, each with Z set to 0.
    /// </summary>
    public static List<Point3d> MidPointList(this Extents3d ext)
        => new()
        {
            ext.MiddleLeft(),
            ext.TopCenter(),
            ext.MiddleRight(),
            ext.BottomCenter()
        };

    /// <summary>
    /// Corners in the order bottom-left, top-left, top-right, bottom-right, a clockwise loop seen
    /// from +Z. The first and third keep their own Z; the other two have Z 0.
    /// </summary>
    public static List<Point3d> Coordinates(this Extents3d ext)
        => new()
        {
            ext.MinPoint,
            ext.TopLeft(),
            ext.MaxPoint,
            ext.BottomRight()
        };


    /// <summary>
    /// The same loop as Coordinates with MinPoint repeated at the end, giving five points that
    /// close the ring.
    /// </summary>
    public static List<Point3d> CoordinatesFull(this Extents3d ext)
        => new()
        {
            ext.MinPoint,
            ext.TopLeft(),
            ext.MaxPoint,
            ext.BottomRight(),
            ext.MinPoint
        };

    /// <summary>
    /// Center is the starting value, so any alignment without its own branch below returns the box
    /// centre.
    /// </summary>
    public static Point3d GetPoint(this Extents3d Extent, ExtentsAlign nal)
    {
        var d = Extent.Center();
        if (nal == ExtentsAlign.BottomLeft)
            d = Extent.BottomLeft();
        else if (nal == ExtentsAlign.BottomCenter)
            d = Extent.BottomCenter();
        else if (nal == ExtentsAlign.BottomRight)
            d = Extent.BottomRight();
        else if (nal == ExtentsAlign.TopLeft)
            d = Extent.TopLeft();
        else if (nal == ExtentsAlign.TopCenter)
            d = Extent.TopCenter();
        else if (nal == ExtentsAlign.TopRight)
            d = Extent.TopRight();
        else if (nal == ExtentsAlign.MiddleLeft)
            d = Extent.MiddleLeft();
        else if (nal == ExtentsAlign.MiddleRight)
            d = Extent.MiddleRight();
        return d;
    }

    /// <summary>
    /// Built from MinPoint.X and MaxPoint.Y with Z forced to 0.
    /// </summary>
    public static Point3d TopLeft(this Extents3d ext) => new(ext.MinPoint.X, ext.MaxPoint.Y, 0);

    public static Point3d TopCenter(this Extents3d ext) =>
        new(0.5 * (ext.MinPoint.X + ext.MaxPoint.X), ext.MaxPoint.Y, 0);

    /// <summary>
    /// Returns MaxPoint unchanged, so unlike TopLeft it keeps MaxPoint's Z.
    /// </summary>
    public static Point3d TopRight(this Extents3d ext) => ext.MaxPoint;

    /// <summary>
    ///     ミドルセンターを返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d MiddleCenter(this Extents3d ext) =>
        new(0.5 * (ext.MaxPoint.X + ext.MinPoint.X), 0.5 * (ext.MinPoint.Y + ext.MaxPoint.Y), 0);

    /// <summary>
    ///     ミドルレフトを返す。
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d MiddleLeft(this Extents3d ext) =>
        new(ext.MinPoint.X, 0.5 * (ext.MinPoint.Y + ext.MaxPoint.Y), 0);


    /// <summary>
    ///     ミドルライトを返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d MiddleRight(this Extents3d ext) =>
        new(ext.MaxPoint.X, 0.5 * (ext.MinPoint.Y + ext.MaxPoint.Y), 0);


    /// <summary>
    ///     bottomRightを返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d BottomRight(this Extents3d ext) => new(ext.MaxPoint.X, ext.MinPoint.Y, 0);

    /// <summary>
    ///     bottomCenterを返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d BottomCenter(this Extents3d ext) =>
        new(0.5 * (ext.MinPoint.X + ext.MaxPoint.X), ext.MinPoint.Y, 0);

    /// <summary>
    ///     BottomLeftを返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d BottomLeft(this Extents3d ext) => ext.MinPoint;

    /// <summary>
    ///     Extentsの中点を返す
    /// </summary>
    /// <param name="ext"></param>
    /// <returns></returns>
    public static Point3d Center(this Extents3d ext) => ext.MaxPoint.MidPointTo(ext.MinPoint, 0.5);
}
