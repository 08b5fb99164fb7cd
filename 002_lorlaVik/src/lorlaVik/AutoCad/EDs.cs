using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Messages to the command line of the active document. Each message starts on a new line; a
    /// title, when given, is put in front of it as "title: ". With no document open nothing is
    /// written.
    /// </summary>
    public static class EDs
    {
        /// <summary>
        /// Turns on the developer output (debug colours, markups and traces).
        /// </summary>
        public static bool isDeveloper = false;
        public static bool notdevelop => !isDeveloper;

        public static Document DOC() => Core.Application.DocumentManager.MdiActiveDocument;
        public static Editor ED() => DOC()?.Editor;
        public static Editor Editor => ED();

        public static void Princ(this string s, string title = "") => Write(s, title);

        public static void Princ(Exception ex, string title) => Write(ex.Message, title);

        /// <summary>
        /// One line per typed value, as (code . value).
        /// </summary>
        public static void Princ(ResultBuffer rb)
        {
            if (rb == null)
            {
                Write("nil", "");
                return;
            }
            foreach (TypedValue tv in rb.AsArray())
                Write("(" + tv.TypeCode + " . " + tv.Value + ")", "");
        }

        public static void WriteLine(this string s, string title = "") => Write(s, title);

        public static void Msg(string s, string title = "") => Write(s, title);

        /// <summary>
        /// The type name and then each public property as name=value.
        /// </summary>
        public static void ClassPrinc(object obj)
        {
            if (obj == null) return;
            Write(obj.GetType().FullName, "");
            Utils.Printf(obj);
        }

        private static void Write(string s, string title)
        {
            var ed = ED();
            if (ed == null) return;
            ed.WriteMessage("\n" + (string.IsNullOrEmpty(title) ? "" : title + ": ") + s);
        }
    }
}
