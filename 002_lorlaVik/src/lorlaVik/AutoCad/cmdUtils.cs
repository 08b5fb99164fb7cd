/*
 * Wires WPF control trees to ZwCAD commands. The Assign methods recurse through Grid and WrapPanel
 * children. Each Image, Label or Button picked by an explicit command or by its name gets a hand
 * cursor and a click handler that runs a command against the active document. The command is
 * either the given string or is built from the element's name by CMDShortenName when the click
 * happens. AssignCMDAsync queues commands through RunCmdAsync, AssignCMDNoneAsync runs them at
 * once through RunCmd, and AssignCMDOld either closes a host window and runs synchronously or runs
 * them through the command context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;

using ZwcRx = ZwSoft.ZwCAD.Runtime.RXClass;
using ZRx = ZwSoft.ZwCAD.Runtime;

using ZwSoft.ZwCAD.EditorInput;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace lorlaVik.AutoCad;

public static class cmdUtils {
    /// <summary>
    /// Builds a command name from a control name when a click happens. The "_." prefix asks the
    /// editor for the built-in, untranslated command even if the command has been redefined or
    /// localized.
    /// </summary>
    private static string CMDShortenName(string name)
    {
        return "_." + name.Rem("CB_", "LB_", "BT_", "PT_", "CMD1", "CMD2", "CMD");

    }
    

    /// <summary>
    /// Recurses through Grid and WrapPanel children and passes kpath down unchanged. Every other
    /// element type falls through to the default branch.
    /// </summary>
    public static void SaveUpdate(this UIElement gr, string kpath)
    {
        List<Type> allcontrols = new List<Type>();
        allcontrols.Add(typeof(TextBox));
        allcontrols.Add(typeof(Button));

        // The match is on the exact full type name, so subclasses of Grid or WrapPanel, and other
        // panels such as StackPanel, are not descended into.
        switch (gr.GetType().ToString())
        {
            case "System.Windows.Controls.Grid":
                foreach (UIElement element in (gr as Grid).Children)
                    element.SaveUpdate(kpath);
                break;
            case "System.Windows.Controls.WrapPanel":
                foreach (UIElement element in (gr as WrapPanel).Children)
                    element.SaveUpdate(kpath);
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// Runs cmd synchronously through the editor of the active document. With no open document it
    /// returns and nothing runs. The element i serves only as the extension receiver.
    /// </summary>
    public static void RunCmd(this UIElement i, string cmd)
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc == null) return;
            Editor ed = doc.Editor;
        ed.Command(cmd);
    }

    public static void RunCmdAsync(this UIElement i, string cmd = "")
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc == null) return;
            Editor ed = doc.Editor;
        
        // A trailing space is added when missing because the queued string is typed into the
        // command line, where a space submits it. For example, "LINE" becomes "LINE ", while "LINE
        // " is sent as is.
        cmd = cmd.Right(1) != " " ? cmd + " " : cmd;
        // SendStringToExecute queues the string to run after the current handler returns, rather
        // than running it straight away as RunCmd does.
        doc.SendStringToExecute(cmd, false, false, false);
    }

    /// <summary>
    /// Each call adds a new handler, so running it twice over the same tree makes one click run the
    /// command twice. Only the element this is called on gets the tooltip. Children are visited
    /// with an empty tooltip, while cmd passes down to every descendant.
    /// </summary>
    public static void AssignCMDAsync(this UIElement gr, string cmd = "", string tooltip="")
    {
        List<Type> allcontrols = new List<Type>();
        allcontrols.Add(typeof(Label));
        allcontrols.Add(typeof(Button));

        // The same exact type-name dispatch as SaveUpdate, so only direct Grid, WrapPanel and
        // Image instances take the named branches.
        switch (gr.GetType().ToString())
        {
            case "System.Windows.Controls.Grid":
                foreach (UIElement element in (gr as Grid).Children)
                    element.AssignCMDAsync(cmd, "");
                break;
            case "System.Windows.Controls.WrapPanel":
                foreach (UIElement element in (gr as WrapPanel).Children)
                    element.AssignCMDAsync(cmd, "");
                break;
            case "System.Windows.Controls.Image":
                var i = gr as Image;
                // An element is wired only when an explicit command is given or its name passes
                // the "CMD" check. Other elements keep their cursor and get no handler.
                if (i != null && (cmd != "" || i.Name.Any("CMD")))
                {
                    if (tooltip.Length > 0) i.ToolTip = tooltip;
                    i.Cursor = Cursors.Hand;
                    i.MouseLeftButtonUp += (s, e) =>
                    {
                        // cmd is captured when the handler is attached, but with an empty cmd the
                        // name is read at click time, so renaming the image later changes the
                        // command that runs.
                        i.RunCmdAsync(cmd == "" ? CMDShortenName(i.Name) : cmd);
                    };
                }
                break;
            default:
                // Only exact Label or Button types qualify, because gr.GetType() == item rejects
                // subclasses of either.
                foreach (Type item in allcontrols)
                {
                    if (gr.GetType() == item)
                    {
                        var f = gr as Control;
                        if (f != null && (cmd != "" || f.Name.Any("CMD")))
                        {
                            if(tooltip.Length>0) f.ToolTip = tooltip;
                            f.Cursor = Cursors.Hand;
                            // Buttons run on Click and Labels on left mouse release, since Label
                            // has no Click event.
                            if (f as Button != null)
                            {
                                var b = f as Button;
                                b.Click += (s, e) =>
                                {
                                    b.RunCmdAsync(cmd == "" ? CMDShortenName(b.Name) : cmd);
                                };
                            }
                            else if (f as Label != null)
                            {
                                var l = f as Label;
                                l.MouseLeftButtonUp += (s, e) =>
                                {
                                    l.RunCmdAsync(cmd == "" ? CMDShortenName(l.Name) : cmd);
                                };
                            }
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Same walk and selection as AssignCMDAsync, but each handler calls RunCmd, so the command
    /// runs synchronously inside the UI event instead of being queued.
    /// </summary>
    public static void AssignCMDNoneAsync(this UIElement gr, string cmd = "", string tooltip = "")
    {
        List<Type> allcontrols = new List<Type>();
        allcontrols.Add(typeof(Label));
        allcontrols.Add(typeof(Button));

        switch (gr.GetType().ToString())
        {
            case "System.Windows.Controls.Grid":
                foreach (UIElement element in (gr as Grid).Children)
                    element.AssignCMDNoneAsync(cmd, "");
                break;
            case "System.Windows.Controls.WrapPanel":
                foreach (UIElement element in (gr as WrapPanel).Children)
                    element.AssignCMDNoneAsync(cmd, "");
                break;
            case "System.Windows.Controls.Image":
                var i = gr as Image;
                // The name test is case-insensitive. For example, "btnCmdLine" becomes
                // "BTNCMDLINE" and matches "CMD".
                if (i != null && (cmd != "" || i.Name.ToUpper().Contains("CMD")))
                {
                    if (tooltip.Length > 0) i.ToolTip = tooltip;
                    i.Cursor = Cursors.Hand;
                    i.MouseLeftButtonUp += (s, e) =>
                    {
                        // RunCmd does nothing if no document is active when the click happens.
                        i.RunCmd(cmd == "" ? CMDShortenName(i.Name) : cmd);
                    };
                }
                break;
            default:
                foreach (Type item in allcontrols)
                {
                    if (gr.GetType() == item)
                    {
                        var f = gr as Control;
                        // Uses the same upper-cased name check as the Image branch, so a Label
                        // named "lblcmd" qualifies.
                        if (f != null && (cmd != "" || f.Name.ToUpper().Contains("CMD")))
                        {
                            if (tooltip.Length > 0) f.ToolTip = tooltip;
                            f.Cursor = Cursors.Hand;
                            if (f as Button != null)
                            {
                                var b = f as Button;
                                b.Click += (s, e) =>
                                {
                                    b.RunCmd(cmd == "" ? CMDShortenName(b.Name) : cmd);
                                };
                            }
                            else if (f as Label != null)
                            {
                                var l = f as Label;
                                l.MouseLeftButtonUp += (s, e) =>
                                {
                                    l.RunCmd(cmd == "" ? CMDShortenName(l.Name) : cmd);
                                };
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Chooses the handler type from rootparent. With a host Window, the click closes that window
    /// and then runs the command synchronously. Without one, the command is awaited through the
    /// command context.
    /// </summary>
    public static void AssignCMDOld(this UIElement gr, object rootparent = null, string cmd = "")
    {
        // A rootparent that is not a Window becomes null here, which selects the asynchronous
        // branches just as a null argument does.
        var wd=(rootparent!=null? rootparent as Window : null);
        List<Type> allcontrols = new List<Type>();
        allcontrols.Add(typeof(Label));
        allcontrols.Add(typeof(Button));

        switch (gr.GetType().ToString())
        {
            case "System.Windows.Controls.Grid":
                // rootparent is passed down, so every wired descendant closes the same window.
                foreach (UIElement element in (gr as Grid).Children)
                    element.AssignCMDOld(rootparent,cmd);
                break;
            case "System.Windows.Controls.WrapPanel":
                foreach (UIElement element in (gr as WrapPanel).Children)
                    element.AssignCMDOld(rootparent,cmd);
                break;
            case "System.Windows.Controls.Image":
                var i = gr as Image;
                if (i != null && (cmd != "" || i.Name.ToUpper().Contains("CMD")))
                {
                    i.Cursor = Cursors.Hand;
                    if (wd != null)
                        i.MouseLeftButtonUp += (s, e) =>
                        {
                        // Hide and Close run before the document lookup, so the window closes even
                        // when no document is open and the command is skipped.
                        wd.Hide();
                        wd.Close();

                        Document doc = Application.DocumentManager.MdiActiveDocument;
                        if (doc == null) return;
                            Editor ed = doc.Editor; //Don't do this if you are already in the context (For instance, you are doing something inside a command). Otherwise, lock will trigger.
                        ed.Command(cmd=="" ? CMDShortenName(i.Name) : cmd);
                    };
                    else
                        i.MouseLeftButtonUp += async (s, e) =>
                        {
                            Document doc = Application.DocumentManager.MdiActiveDocument;
                            if (doc == null) return;
                            Editor ed = doc.Editor;

                            // ExecuteInCommandContextAsync runs the delegate in the application's
                            // command context, where Editor.CommandAsync may be used. The handler
                            // awaits it, so the UI event returns at the first await.
                            await Application.DocumentManager.ExecuteInCommandContextAsync(
                              async (obj) => await ed.CommandAsync(new object[] { cmd == "" ? CMDShortenName(i.Name) : cmd }), null
                              );
                        };
                    }
                break;
            default:
                foreach (Type item in allcontrols)
                {
                    if (gr.GetType() == item)
                    {
                        var f = gr as Control;
                        // Unlike the Image branch, Buttons and Labels here also require an exact
                        // type match from allcontrols before the name check applies.
                        if (f != null && (cmd != "" || f.Name.ToUpper().Contains("CMD")))
                        {
                            f.Cursor = Cursors.Hand;
                            if (f as Button != null)
                            {
                                var b = f as Button;
                                // wd was fixed when the method was called, so the choice between
                                // the synchronous and asynchronous handler cannot change after
                                // wiring.
                                if (wd != null)
                                    b.Click += (s, e) =>
                                    {
                                        wd.Hide();
                                        wd.Close();

                                        Document doc = Application.DocumentManager.MdiActiveDocument;
                                        if (doc == null) return;
                                        Editor ed = doc.Editor; //Don't do this if you are already in the context (For instance, you are doing something inside a command). Otherwise, lock will trigger.
                                        ed.Command(cmd == "" ? CMDShortenName(b.Name) : cmd);
                                    };
                                else
                                    b.Click += async (s, e) =>
                                    {

                                        Document doc = Application.DocumentManager.MdiActiveDocument;
                                        if (doc == null) return;
                                        // Only the asynchronous Button path passes the resolved
                                        // command to EDs.Princ before running it. The Label and
                                        // Image paths do not.
                                        EDs.Princ("Run command: " + (cmd == "" ? CMDShortenName(b.Name) : cmd));
                                        Editor ed = doc.Editor; //Don't do this if you are already in the context (For instance, you are doing something inside a command). Otherwise, lock will trigger.
                                        // Same command-context path as the Image branch, using the
                                        // button's name when cmd is empty.
                                        await Application.DocumentManager.ExecuteInCommandContextAsync(
                                        async (obj) => await ed.CommandAsync(new object[] { cmd == "" ? CMDShortenName(b.Name) : cmd }), null
                                        );
                                };
                            }
                            else if (f as Label != null)
                            {
                                var l = f as Label;
                                // Mirrors the Button handling but hooks MouseLeftButtonUp, since
                                // Label raises no Click.
                                if (wd != null)
                                    l.MouseLeftButtonUp += (s, e) =>
                                    {
                                        wd.Hide();
                                        wd.Close();

                                        Document doc = Application.DocumentManager.MdiActiveDocument;
                                        if (doc == null) return;
                                        Editor ed = doc.Editor; //Don't do this if you are already in the context (For instance, you are doing something inside a command). Otherwise, lock will trigger.
                                        ed.Command(cmd == "" ? CMDShortenName(l.Name) : cmd);
                                    };
                                else
                                    l.MouseLeftButtonUp +=async (s, e) =>
                                    {
                                        Document doc = Application.DocumentManager.MdiActiveDocument;
                                        if (doc == null) return;
                                        Editor ed = doc.Editor;
                                        
                                        // Resolves the command from the label's name at click time
                                        // when cmd is empty, then awaits it in the command
                                        // context.
                                        await Application.DocumentManager.ExecuteInCommandContextAsync(
                                          async (obj) => await ed.CommandAsync(new object[] { cmd == "" ? CMDShortenName(l.Name) : cmd }), null
                                        );
                                    };
                            }
                            
                        }
                    }
                }
                break;
        }
    }

}
