/*
 * Reads and writes single settings under a registry path through ModifyRegistry, storing the given
 * default whenever a value is missing so that later reads find it. The private Get overloads are
 * the read-with-default step behind GetSplitted and GetRegistryDefault, while Gets and FirstString
 * list the values under a path through Regs.
 */
using System.Collections.Generic;

namespace lorlaVik
{
    internal static class OldRegs
    {
        /// <summary>
        /// Reads back what is stored rather than returning the default directly; SetValue keeps a
        /// double in string form, so the result always passes through a conversion.
        /// </summary>
        private static double Get(string path, string kname, double value)
        {

            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
                mr.Write(kname, value);

            return Maths.CDouble(mr.Readobject(kname), value);
        }
        private static int Get(string path, string kname, int value)
        {
            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
                mr.Write(kname, value);

            return Maths.CInt(mr.Readobject(kname).ToString(), value);
        }



        private static string Get(string path, string kname, string value)
        {

            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
                mr.Write(kname, value);

            return System.Convert.ToString(mr.Readobject(kname));
        }
        /// <summary>
        /// A missing value is stored as Yes or No. Stored text of 1, Yes or True in any case reads
        /// as true, so the 1 or 0 written by the bool Set also reads back correctly.
        /// </summary>
        private static bool Get(string path, string kname, bool value)
        {
            var mr = new ModifyRegistry(path);
            if (mr.Readobject(kname) == null)
                mr.Write(kname, value ? "Yes" : "No");
            var kk = mr.Readobject(kname).ToString();
            return ((kk == "1") || (kk.ToUpper() == "YES") || (kk.ToUpper() == "TRUE"));

        }

        /// <summary>
        /// Example: stored value empty and default a,b: the default is written back and the result
        /// is a and b. An empty default gives one empty item.
        /// </summary>
        public static string[] GetSplitted(string path, string kname, string value, char splitter = ',')
        {
            string k = Get(path, kname, value);
            if (k == "")
            {
                k = value;
                Set(path, kname, (object)value);
            }
            return k.Split(splitter);
        }

        private static void Set(string path, string kname, bool val)
        {
            if (path != null && path != "")
            {
                var mr = new ModifyRegistry(path);

                mr.Write(kname, val ? 1 : 0);
            }

        }

        private static void Set(string path, string kname, object value)
        {
            if (path != null && path != "")
            {
                var mr = new ModifyRegistry(path);
                mr.Write(kname, value);
            }

        }



        /// <summary>
        /// An entry that throws while being read is skipped rather than ending the list.
        /// </summary>
        public static List<List<object>> Gets(string path)
        {


            var listo = new List<List<object>>();
            var mr = new ModifyRegistry(path);
            var kns = Regs.GetNames(path);
            if (kns.Count > 0)
                foreach (var km in kns)
                {
                    try
                    {
                        listo.Add(new List<object> { km, mr.Readobject(km) });
                    }
                    catch (System.Exception)
                    {
                    }
                }
            return listo;
        }


        /// <summary>
        /// The string stored at kname names a subkey below kpath\kname, whose non-null values are
        /// returned by name.
        /// </summary>
        public static Dictionary<string, object> GetRegistryDefault(string kpath, string kname)
        {
            string kname2 = Get(kpath, kname, "");
            var k = kpath + "\\" + kname + "\\" + kname2;
            var dbo = new Dictionary<string, object>();
            var mr = new ModifyRegistry(k);
            var kns = mr.Subvalues();
            foreach (var km in kns)
            {
                var vl = mr.Readobject(km);
                if (vl != null) dbo.Add(km, vl);
            }
            return dbo;
        }

        /// <summary>
        /// Returns val when the path holds no values.
        /// </summary>
        public static string FirstString(string path, string val)
        {
            var pns = Regs.GetStrings(path);
            if (pns.Count == 0)
                return val;
            else
                return pns[0];
        }
    }
}
