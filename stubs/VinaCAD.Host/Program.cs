// Stand-in for the VinaCAD program: loads plug-in DLLs, opens a drawing after a moment while
// pumping the dispatcher, and runs the command line text that plug-ins queue with
// SendStringToExecute. Its only command is NETFRLOAD.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using Prima.VinaCAD.ApplicationServices;
using Teigha.Runtime;

namespace VinaCAD.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: vinacad.exe <name>.bundle/Contents/VinaCAD/<plug-in>.dll ...");
                return 2;
            }
            Run(args, Console.Out);
            return 0;
        }

        /// <summary>Loads the DLLs, opens a drawing and runs queued input until a second passes with none.</summary>
        public static void Run(string[] dlls, TextWriter output)
        {
            foreach (string dll in dlls) Load(Path.GetFullPath(dll), output);
            Pump(1000);
            Document doc = Application.DocumentManager.Open();
            output.WriteLine("Drawing opened");
            do Pump(1000); while (RunInput(doc, output));
            output.WriteLine("FILEDIA = " + Application.GetSystemVariable("FILEDIA"));
        }

        static bool RunInput(Document doc, TextWriter output)
        {
            string text = doc.TakeInput();
            if (text.Length == 0) return false;
            var lines = new Queue<string>(text.TrimEnd('\n').Split('\n'));
            while (lines.Count > 0)
            {
                string command = lines.Dequeue().Trim();
                output.WriteLine("Command: " + command);
                if (!command.Equals("NETFRLOAD", StringComparison.OrdinalIgnoreCase))
                {
                    output.WriteLine("Unknown command \"" + command + "\"");
                    continue;
                }
                doc.RaiseCommandWillStart("NETFRLOAD");
                // With FILEDIA at 1 the command asks in a file dialog, which nobody answers here.
                if (!Equals(Application.GetSystemVariable("FILEDIA"), (short)0))
                {
                    output.WriteLine("File dialog: cancelled");
                    doc.RaiseCommandCancelled("NETFRLOAD");
                    continue;
                }
                string path = lines.Count > 0 ? lines.Dequeue() : "";
                output.WriteLine("Assembly file name: " + path);
                try
                {
                    Load(path, output);
                    doc.RaiseCommandEnded("NETFRLOAD");
                }
                catch (Exception ex)
                {
                    output.WriteLine("NETFRLOAD failed: " + ex.Message);
                    doc.RaiseCommandFailed("NETFRLOAD");
                }
            }
            return true;
        }

        static void Load(string path, TextWriter output)
        {
            Assembly asm = Assembly.LoadFrom(path);
            output.WriteLine("Loaded " + asm.GetName().Name + " " + asm.GetName().Version + " from " + asm.Location);
            foreach (Type type in asm.GetTypes())
            {
                if (!type.IsClass || type.IsAbstract || !typeof(IExtensionApplication).IsAssignableFrom(type)) continue;
                output.WriteLine("Initialize " + type.FullName);
                ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
            }
        }

        /// <summary>Runs the dispatcher (and so the plug-ins' timers) for the given time.</summary>
        static void Pump(int milliseconds)
        {
            var frame = new DispatcherFrame();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) => { timer.Stop(); frame.Continue = false; };
            timer.Start();
            Dispatcher.PushFrame(frame);
        }
    }
}
