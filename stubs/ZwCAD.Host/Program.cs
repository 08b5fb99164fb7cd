// Stand-in for the ZwCAD program (zwcad.exe): loads the plug-in DLLs named on its command line,
// opens an empty drawing and reads standard input as the CAD's command line: a line is a command
// name when no command runs, otherwise it answers the running command's prompt. Prompts and
// answers are echoed. See the README for the input syntax.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using CoreApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace ZwCAD.Host
{
    public static class Program
    {
        private sealed class Command
        {
            public string Name;
            public CommandFlags Flags;
            public Action Run;
        }

        private static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private static readonly List<IExtensionApplication> extensions = new List<IExtensionApplication>();
        private static Document doc;

        public static int Main(string[] args) => Run(args, Console.In, Console.Out);

        /// <summary>Loads the DLLs, opens a drawing, runs the input to its end, then quits: exit code 0.</summary>
        public static int Run(string[] dlls, TextReader input, TextWriter output)
        {
            CommandLine.Reset(input, output);
            CommandLine.Execute = Execute;
            commands.Clear();
            instances.Clear();
            extensions.Clear();
            CadCommands.Register((name, flags, run) => commands[name] = new Command { Name = name, Flags = flags, Run = run });
            foreach (string dll in dlls)
                Load(dll);
            doc = CoreApp.DocumentManager.Open(new Database(true, true), "Drawing1.dwg");
            while (true)
            {
                CoreApp.OnIdle();
                Pump();
                CommandLine.TakeSent();
                if (!CommandLine.HasInput) break;
                string line = CommandLine.Ask("Command: ")?.Trim();
                if (line == null) break;
                if (line.Length > 0 && !line.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase))
                    Execute(line);
            }
            CoreApp.OnQuit();
            CoreApp.DocumentManager.Close(doc);
            foreach (IExtensionApplication app in extensions)
                try { app.Terminate(); }
                catch (Exception ex) { Report(ex); }
            Pump();
            CommandLine.NewLine();
            return 0;
        }

        /// <summary>Registers the [CommandMethod] methods of the DLL's public types and initializes its extension applications.</summary>
        private static void Load(string path)
        {
            try
            {
                Assembly asm = Assembly.LoadFrom(Path.GetFullPath(path));
                Type[] types;
                // Under Mono the types built on WPF classes cannot load (nor can the methods that
                // name WPF types be inspected): they hold no command.
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                var apps = new List<Type>();
                int n = 0;
                foreach (Type type in types.Where(t => t != null && t.IsVisible))
                    try
                    {
                        if (type.IsClass && !type.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(type))
                            apps.Add(type);
                        foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        {
                            CommandMethodAttribute[] attributes;
                            try { attributes = m.GetCustomAttributes<CommandMethodAttribute>().ToArray(); }
                            catch (FileNotFoundException) { continue; }
                            foreach (CommandMethodAttribute a in attributes)
                            {
                                MethodInfo method = m;
                                commands[a.GlobalName] = new Command { Name = a.GlobalName, Flags = a.Flags, Run = () => method.Invoke(method.IsStatic ? null : Instance(method.DeclaringType), null) };
                                n++;
                            }
                        }
                    }
                    catch (TypeLoadException) { }
                CommandLine.Write("Loaded " + asm.GetName().Name + " (" + n + " commands)\n");
                foreach (Type type in apps)
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(type);
                    extensions.Add(app);
                    try { app.Initialize(); }
                    catch (Exception ex) { Report(ex); }
                }
            }
            catch (Exception ex)
            {
                CommandLine.Write("Cannot load " + path + ":");
                Report(ex);
            }
        }

        /// <summary>One instance per command class, made when one of its commands first runs.</summary>
        private static object Instance(Type type)
        {
            if (!instances.TryGetValue(type, out object o))
                instances[type] = o = Activator.CreateInstance(type);
            return o;
        }

        /// <summary>
        /// Runs a command by name ("_" and "." prefixes allowed) between CommandWillStart and
        /// CommandEnded, CommandCancelled (a prompt was cancelled) or CommandFailed (it threw: the
        /// error is printed). A command not flagged UsePickSet clears the pickfirst set.
        /// </summary>
        private static bool Execute(string typed)
        {
            if (!commands.TryGetValue(typed.TrimStart('_', '.', '\''), out Command cmd))
            {
                CommandLine.Write("\nUnknown command \"" + typed.ToUpperInvariant() + "\".  Press F1 for help.\n");
                return false;
            }
            string name = cmd.Name.ToUpperInvariant();
            Editor ed = doc.Editor;
            bool pickSet = ed.UsePickSet, cancelled = CommandLine.Cancelled;
            ed.UsePickSet = (cmd.Flags & CommandFlags.UsePickSet) != 0;
            if (!ed.UsePickSet) ed.ClearImplied();
            CommandLine.Cancelled = false;
            CommandLine.Running.Add(name);
            try
            {
                doc.OnCommandWillStart(name);
                cmd.Run();
                if (CommandLine.Cancelled) doc.OnCommandCancelled(name);
                else doc.OnCommandEnded(name);
            }
            catch (Exception ex)
            {
                Report(ex);
                doc.OnCommandFailed(name);
            }
            finally
            {
                CommandLine.Running.RemoveAt(CommandLine.Running.Count - 1);
                CommandLine.Cancelled = cancelled;
                ed.UsePickSet = pickSet;
            }
            return true;
        }

        /// <summary>Prints the error's message and type (and those of its inner errors) with a short stack trace.</summary>
        private static void Report(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            Exception inner = ex;
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                CommandLine.Write("\n; error: " + e.Message + " (" + e.GetType().FullName + ")");
                inner = e;
            }
            foreach (string l in (inner.StackTrace ?? "").Split('\n').Take(6))
                CommandLine.Write("\n    " + l.Trim());
            // Mono inlines the stand-in's one-line members away from the trace.
            if (inner is NotImplementedException && !(inner.StackTrace ?? "").Contains("ZwSoft.ZwCAD"))
                CommandLine.Write("\n    (run with MONO_ENV_OPTIONS=-O=-inline to see which stand-in member threw)");
            CommandLine.Write("\n");
        }

        /// <summary>Runs the operations queued on the WindowsBase dispatcher, then returns.</summary>
        private static void Pump()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            try { Dispatcher.PushFrame(frame); }
            catch (Exception ex) { Report(ex); }
        }
    }
}
