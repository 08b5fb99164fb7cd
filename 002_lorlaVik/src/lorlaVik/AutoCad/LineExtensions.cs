using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class LineExtensions
    {
        /// <summary>
        /// "x1,y1" + separator + "x2,y2", each coordinate rounded to decimals.
        /// </summary>
        public static string XY(this Line line, int decimals, string separator) =>
            XY(line.StartPoint, decimals) + separator + XY(line.EndPoint, decimals);

        /// <summary>
        /// As XY, with Z as well.
        /// </summary>
        public static string XYZ(this Line line, int decimals, string separator) =>
            XY(line.StartPoint, decimals) + "," + Math.Round(line.StartPoint.Z, decimals) + separator +
            XY(line.EndPoint, decimals) + "," + Math.Round(line.EndPoint.Z, decimals);

        private static string XY(Point3d p, int decimals) => Math.Round(p.X, decimals) + "," + Math.Round(p.Y, decimals);
    }
}
