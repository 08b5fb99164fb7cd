using System;
using System.Globalization;
using lorlaVik.AutoCad;

namespace lorlaVik
{
    /// <summary>
    /// The generic half of Regs: one value of a simple type under path\kname, through
    /// ModifyRegistry. An int is stored as a DWORD, a double as round-trip invariant text, a bool as
    /// the text its RegTFType names (Yes/No, True/False, 1/0, Có/Không), anything else as its text.
    /// </summary>
    public static partial class Regs
    {
        /// <summary>
        /// A missing value is written with value and value is returned. A stored value that does
        /// not convert to T also gives value, and the registry keeps what it holds.
        /// </summary>
        public static T Get<T>(string path, string kname, T value, RegTFType tftype = RegTFType.YesNo)
        {
            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
                Set(path, kname, value, tftype);
            var o = mr.Readobject(kname);
            if (o == null) return value;

            object res;
            if (typeof(T) == typeof(string))
                res = o.ToString();
            else if (typeof(T) == typeof(int))
                res = Maths.CInt(o, (int)(object)value);
            else if (typeof(T) == typeof(double))
                res = Maths.CDouble(o, (double)(object)value);
            else if (typeof(T) == typeof(bool))
                res = o is int i ? i != 0 : o.ToString().IsTrue();
            else
                return o.Convert(value);
            return (T)res;
        }

        /// <summary>
        /// A null or empty path writes nothing.
        /// </summary>
        public static void Set<T>(string path, string kname, T value, RegTFType tftype = RegTFType.YesNo)
        {
            if (path == null || path == "") return;
            var mr = new ModifyRegistry(path);
            object o = value;
            if (value is bool b)
                o = BoolText(b, tftype);
            else if (value is double d)
                o = d.ToString("R", CultureInfo.InvariantCulture);
            else if (!(value is int) && !(value is string))
                o = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            mr.Write(kname, o);
        }

        private static string BoolText(bool b, RegTFType tftype)
        {
            switch (tftype)
            {
                case RegTFType.TrueFalse: return b ? "True" : "False";
                case RegTFType.N01: return b ? "1" : "0";
                case RegTFType.CoKhong: return b ? "Có" : "Không";
                default: return b ? "Yes" : "No";
            }
        }
    }
}
