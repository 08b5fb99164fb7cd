using System;
using System.Globalization;

namespace lorlaVik
{
    /// <summary>
    /// Converts stored text or objects to a wanted type.
    /// </summary>
    public static class Converts
    {
        /// <summary>
        /// Text to a simple type (number, bool, enum, string, decimal or their Nullable). Returns
        /// null when the text does not convert.
        /// </summary>
        public static object Convert(string str, Type t)
        {
            if (str == null || t == null) return null;
            var nt = Nullable.GetUnderlyingType(t);
            if (nt != null)
            {
                if (str == "") return null;
                t = nt;
            }
            if (t == typeof(string)) return str;
            try
            {
                if (t.IsEnum) return Enum.Parse(t, str, true);
                if (t == typeof(bool))
                {
                    bool b;
                    if (bool.TryParse(str, out b)) return b;
                    return AutoCad.StringExtensions.IsTrue(str);
                }
                if (t == typeof(double))
                {
                    double d = Maths.ToDouble(str, double.NaN);
                    return double.IsNaN(d) ? null : (object)d;
                }
                return System.Convert.ChangeType(str, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                try
                {
                    return System.Convert.ChangeType(str, t, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// value as a T, or def when it is null or does not convert.
        /// </summary>
        public static T Convert<T>(this object value, T def)
        {
            if (value == null) return def;
            if (value is T t) return t;
            var o = Convert(value.ToString(), typeof(T));
            return o == null ? def : (T)o;
        }
    }
}
