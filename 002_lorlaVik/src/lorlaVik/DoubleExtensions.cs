using System;
using System.Globalization;

namespace lorlaVik
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True when a and b differ by less than tol.
        /// </summary>
        public static bool Eq(this double a, double b, double tol = 1e-6) => Math.Abs(a - b) < tol;

        public static double Round(this double d, int decimals) => Math.Round(d, decimals);

        public static double Abs(this double d) => Math.Abs(d);

        /// <summary>
        /// Fixed-point text with the given number of decimals, e.g. 2.345.ToString(1) is "2.3".
        /// </summary>
        public static string ToString(this double d, int decimals) => d.ToString("F" + decimals, CultureInfo.CurrentCulture);

        public static bool IsZero(this double d) => Math.Abs(d) < 1e-10;

        /// <summary>
        /// d times pi, e.g. 0.5.PI() is a quarter turn.
        /// </summary>
        public static double PI(this double d) => d * Math.PI;

        /// <summary>
        /// True when d lies between a and b, ends included, in either order.
        /// </summary>
        public static bool Inside(this double d, double a, double b) => d >= Math.Min(a, b) && d <= Math.Max(a, b);

        public static double DegreeToRadian(this int degree) => degree * Math.PI / 180.0;
    }
}
