/*
 * Grows or shrinks polygons with a NetTopologySuite buffer and returns the result as a
 * MultiPolygon, or throws when the buffer gives some other geometry type.
 */
namespace lorlaVik.AutoCad
{
    using NetTopologySuite.Geometries;
    using NetTopologySuite.Operation.Buffer;
    using System;
    using ZwSoft.ZwCAD.Geometry;

    /// <summary>
    /// MultiPolygonExtensions扩展类
    /// </summary>
    public static class MultiPolygonExtensions
    {
        /// <summary>
        /// 扩充或缩小多边形
        /// </summary>
        /// <param name="pol">多边形列表</param>
        /// <param name="offset">偏量</param>
        /// <returns></returns>
        public static MultiPolygon GetOffset(this MultiPolygon pol, double offset)
        {
            if (offset.Eq(0, 1e-05))
            {
                // A copy is returned rather than the input, so the caller gets a separate geometry
                // on this path as well as on the buffer path.
                return pol.Copy() as MultiPolygon;
            }
            var confi = new BufferParameters();
            // Flat end caps and mitre joins keep the offset outline's corners sharp instead of
            // rounding them.
            confi.EndCapStyle = NetTopologySuite.Operation.Buffer.EndCapStyle.Flat;
            confi.JoinStyle = NetTopologySuite.Operation.Buffer.JoinStyle.Mitre;
            var geo = BufferOp.Buffer(pol, offset, confi);
            if (geo is MultiPolygon mpl) return mpl;
            // Buffering can merge all parts into one, giving a Polygon, which is wrapped into a
            // MultiPolygon.
            Polygon p1 = geo as Polygon;
            if (p1 != null) return new MultiPolygon(p1.ConvertToArray());
            throw new Exception("Cannot Get Buffer here: geo.GetType()=" + geo.GetType());
        }


        /// <summary>
        /// 多边形类扩展
        /// </summary>
        /// <param name="mpl"></param>
        /// <returns></returns>
        public static MultiPolygon ToMultiPolygon(this Polygon mpl)
        {
            return new MultiPolygon(mpl.ConvertToArray());
        }
    }
}
