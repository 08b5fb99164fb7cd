/*
 * Typed getters and a setter for ZwCAD system variables via Application.GetSystemVariable and
 * SetSystemVariable, plus helpers that toggle running object snap by adding or removing 16384 in
 * OSMODE. OsnapOff returns the prior on/off state so it can be passed back to OsnapOn for
 * restoring.
 */
using System;
using System.Linq;

using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class Sysvar
    {
        public static Point3d VIEWCTR
        {
            get { return Point3d("VIEWCTR"); }
        }

        public static double VIEWSIZE
        {
            set { Set("VIEWSIZE", value); }
            get { return Double("VIEWSIZE"); }
        }

        /// <summary>
        /// Treats an OSMODE below 16384 as snaps on. For example, 35 becomes 16419 and true is
        /// returned; 16419 is left as it is and false is returned.
        /// </summary>
        public static bool OsnapOff()
        {
            int mode = Int("OSMODE");
            bool on = mode < 16384;
            if(mode < 16384)
            {
                mode += 16384;
                Set("OSMODE", mode);
            }
            return on;
        }

        /// <summary>
        /// Removes the 16384 offset only when on is true, so calling OsnapOn(OsnapOff()) restores
        /// the earlier state. For example, 16419 goes back to 35.
        /// </summary>
        public static bool OsnapOn(bool on)
        {
            int mode = Int("OSMODE");
            if(on && mode >= 16384)
            {
                mode -= 16384;
                Set("OSMODE", mode);
            }
            return on;
        }

        public static double Double(string sysvar)
        {
            return Convert.ToDouble(Application.GetSystemVariable(sysvar));
        }

        public static int Int(string sysvar)
        {
            return Maths.CInt(Application.GetSystemVariable(sysvar), 0);
        }

        public static string String(string sysvar)
        {
            return Convert.ToString(Application.GetSystemVariable(sysvar));
        }

        public static Point3d Point3d(string sysvar)
        {
            return (Point3d)Application.GetSystemVariable(sysvar);
        }

        public static void Set(string sysvar, object value)
        {
            Application.SetSystemVariable(sysvar, value);
        }

        /// <summary>
        /// A positive min fixes the number of decimals. Otherwise the larger of min and LUPREC is
        /// used. For example, with LUPREC 4 and min -1, 1.23456 gives "1.2346"; with min 2 it gives
        /// "1.23".
        /// </summary>
        public static string Luprec(this double value, int min = -1)
        {
            int max = min <= 0 ? Math.Max(min, Int("LUPREC")) : min;
            return value.ToString("F" + max);
        }
    }
}
