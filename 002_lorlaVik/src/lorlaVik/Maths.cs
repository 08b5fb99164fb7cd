using System;
using System.Globalization;
using System.Linq;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik
{
    /// <summary>
    /// Number conversions that never throw: text that does not parse gives the fallback value.
    /// Text is read with the invariant culture first and then with the current one, so both "1.5"
    /// and a value written with the local decimal separator read back.
    /// </summary>
    public static class Maths
    {
        private static readonly Random random = new Random();

        public static double CDouble(this object value, double def)
        {
            if (value == null) return def;
            if (value is double d) return d;
            if (value is int || value is short || value is long || value is float || value is decimal || value is byte)
                return System.Convert.ToDouble(value);
            return ToDouble(value.ToString(), def);
        }

        public static int CInt(this object value, int def)
        {
            if (value == null) return def;
            if (value is int i) return i;
            if (value is short || value is long || value is byte)
                return System.Convert.ToInt32(value);
            return ToInt(value.ToString(), def);
        }

        public static double ToDouble(this string s, double def = 0)
        {
            double v;
            if (s == null) return def;
            if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out v)) return v;
            return def;
        }

        public static int ToInt(this string s, int def = 0)
        {
            int v;
            if (s == null) return def;
            if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
            return def;
        }

        public static bool IsInteger(string s)
        {
            int v;
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
        }

        public static bool IsDouble(string s)
        {
            double v;
            return s != null && (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)
                || double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out v));
        }

        public static double Min(double a, double b) => Math.Min(a, b);

        /// <summary>
        /// Upper-case letters and digits, so the result is a valid symbol table name part.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            lock (random)
                return new string(Enumerable.Range(0, length).Select(x => chars[random.Next(chars.Length)]).ToArray());
        }

        /// <summary>
        /// Appends the points of pts to p3d. With unique, a point already in p3d (within 1e-6) is
        /// not added again.
        /// </summary>
        public static void AddTo(ref Point3dCollection p3d, Point3dCollection pts, bool unique)
        {
            if (p3d == null) p3d = new Point3dCollection();
            if (pts == null) return;
            foreach (Point3d p in pts)
            {
                if (unique && p3d.Cast<Point3d>().Any(x => x.DistanceTo(p) < 1e-6)) continue;
                p3d.Add(p);
            }
        }
    }
}
