/*
 * Gives a curve as three points: its start, the middle of three samples the curve itself takes,
 * and its end.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.Geometry;

namespace TraceBoundary
{
    public static class Curve3dExtensions
    {
        public static Point3d[] GetSamplePoints(this Curve3d c3d, int num)
        {
            var pntarr = c3d.GetSamplePoints(3);
            var lis = new List<Point3d>() { c3d.StartPoint, pntarr[1].Point, c3d.EndPoint };
            return lis.ToArray();   
        }

    }
}
