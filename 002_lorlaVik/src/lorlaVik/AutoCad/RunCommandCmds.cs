/*
 * Sends a command string to the active document and first prefixes it with one character per
 * running command name.
 */
using System;
using System.Runtime.InteropServices;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;


using lorlaVik.IO;

using AcadApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace lorlaVik.AutoCad
{
    public static class RunCommandCmds
    {

        public static void Run(string cmd)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                string skip = "";

                // CMDNAMES lists the active commands, with nested transparent commands separated
                // by apostrophes.
                string cmdnames = (string)AcadApp.GetSystemVariable("CMDNAMES");
                if (cmdnames.Length > 0)
                {
                    // For "LINE'ZOOM", splitting gives 2, so two characters with code 3 are added
                    // to the prefix.
                    var clvale = cmdnames.Split('\'').Length;
                    for (int i = 0; i < clvale; i++)
                    {
                        skip += (char)3;
                    }
                }

                // "_." asks for the global, built-in command name. The trailing space ends the
                // command string, and the final argument echoes the command to the command line.
                doc.SendStringToExecute(skip + "_." + cmd.Trim() + " ", true, false, true);

            }

        }

    }
}
