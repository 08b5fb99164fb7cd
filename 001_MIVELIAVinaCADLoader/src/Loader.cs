/*
 * Loads other plugin DLLs into the host when this extension starts. Initialize reads DLL paths
 * from vinacad-load.txt files in this folder and in sibling *.bundle folders, keeps one file per
 * assembly name, and stores the result in _pending. Flush then sends one NETFRLOAD command per DLL
 * to the active drawing. If no drawing exists yet, a timer checks every 700 ms until one does. The
 * command event handlers count completions in _remaining. When the last one arrives they unhook
 * themselves and restore FILEDIA. A value stored in the AppDomain under ClaimKey lets only the
 * first loader in the process do this work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;
using Prima.VinaCAD.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using Application = Prima.VinaCAD.ApplicationServices.Application;
using Document = Prima.VinaCAD.ApplicationServices.Document;

namespace MIVELIA.VinaCADLoader;

public sealed class Loader : IExtensionApplication
{
    /// <summary>
    /// AppDomain data slot that holds this assembly's location once claimed. Any non-null value
    /// there makes later Initialize calls in the same AppDomain stop early.
    /// </summary>
    private const string ClaimKey = "MIVELIA.VinaCADLoader.Owner";
    /// <summary>
    /// Only used when CommandWillStart was never seen for NETFRLOAD. Two completions closer
    /// together than this are counted once.
    /// </summary>
    private const double CoalesceMs = 500;

    private static bool _hooked;
    /// <summary>
    /// FILEDIA value read before Flush set it to 0. It stays null if the read failed, and then it
    /// is not restored.
    /// </summary>
    private static object? _oldFiledia;
    /// <summary>
    /// NETFRLOAD completions still expected. Flush sets it to the number of commands it sends, and
    /// OnCommandDone counts it down.
    /// </summary>
    private static int _remaining;
    private static int _started;          // số lần NETFRLOAD đã CommandWillStart chưa xử lý xong
    private static bool _sawStart;        // app thực sự phát CommandWillStart cho NETFRLOAD
    private static DateTime _lastDone = DateTime.MinValue; // dùng cho App không phát CommandWillStart
    /// <summary>
    /// The document whose events Flush hooked, kept so the final completion unhooks that same
    /// document.
    /// </summary>
    private static Document? _doc;
    private static DispatcherTimer? _timer;
    /// <summary>
    /// Paths to load, in list order. Filled by Initialize and emptied by Flush once the command
    /// script is built.
    /// </summary>
    private static readonly List<string> _pending = new();

    [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern uint GetShortPathName(string longPath, StringBuilder shortPath, uint bufferSize);

    public void Initialize()
    {
        try
        {
            var asm = typeof(Loader).Assembly;
            Log($"Initialize {asm.GetName().Version} {asm.Location}");

            if (AppDomain.CurrentDomain.GetData(ClaimKey) != null)
            {
                Log("Bộ nạp khác đã nạp các bundle – bỏ qua");
                return;
            }
            AppDomain.CurrentDomain.SetData(ClaimKey, typeof(Loader).Assembly.Location);

            string loaderDir = Path.GetDirectoryName(typeof(Loader).Assembly.Location) ?? "";
            string bundle = loaderDir;

            // Gom danh sách DLL: ưu tiên bundle này, rồi các bundle còn lại
            // (anh có thể tự thêm Plugin khác vào bundle riêng mà không sửa file này)
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The own list comes first and other bundles follow in sorted order. The seen set
            // keeps a path listed twice only at its first position.
            foreach (var list in LoadLists(bundle))
            {
                string listDir = Path.GetDirectoryName(list) ?? "";
                foreach (var raw in File.ReadAllLines(list))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    // Entries are relative to the list's folder. For example, "bin\A.dll" in
                    // C:\X\Contents\VinaCAD\vinacad-load.txt becomes
                    // C:\X\Contents\VinaCAD\bin\A.dll.
                    string full = Path.GetFullPath(Path.Combine(listDir, line));
                    if (!File.Exists(full)) { Log("Không thấy " + full); continue; }
                    if (seen.Add(full)) _pending.Add(full);
                }
            }
            DedupByAssemblyName(_pending);
            if (_pending.Count == 0) { Log("Không có DLL nào để nạp (" + bundle + ")"); return; }

            // NETFRLOAD dùng MdiActiveDocument
            // nên phải đợi đến khi có bản vẽ thực sự
            if (HasDrawing()) { FlushActive(); return; }
            // Guards against starting a second polling timer.
            if (_hooked) return;
            _hooked = true;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(700) };
            // The timer stops before flushing, so a later tick cannot send the commands twice.
            _timer.Tick += (_, _) => { if (!HasDrawing()) return; _timer!.Stop(); FlushActive(); };
            _timer.Start();
            Log("Chưa có bản vẽ – chờ bản vẽ đầu tiên");
        }
        catch (Exception ex) { Log("Initialize: " + ex); }
    }

    // Bỏ bớt bản trùng tên assembly, CLR chỉ nạp 1 assembly mỗi tên.
    // Giữ bản mới nhất (cả thư mục).
    private static void DedupByAssemblyName(List<string> paths)
    {
        // best maps each assembly name to the highest version seen so far. keep holds files whose
        // name could not be read; they are kept without comparison.
        var best = new Dictionary<string, (string Path, Version? Version)>(StringComparer.OrdinalIgnoreCase);
        var keep = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in paths)
        {
            string name;
            Version? ver;
            try
            {
                var an = AssemblyName.GetAssemblyName(p);
                name = an.Name ?? Path.GetFileNameWithoutExtension(p);
                // A missing version counts as 0.0, so any versioned copy beats it.
                ver = an.Version ?? new Version(0, 0);
            }
            catch (Exception ex) { Log("Không đọc được tên assembly " + p + ": " + ex.Message); keep.Add(p); continue; }
            // On equal versions the earlier path wins because the test is strictly greater. For
            // example, A 1.2 then A 1.3 keeps 1.3, while two copies of A 1.2 keep the first.
            if (!best.TryGetValue(name, out var b)) { best[name] = (p, ver); continue; }
            if (ver > b.Version) { Log("Trùng assembly " + name + ": bỏ " + b.Path + " (" + b.Version + "), dùng " + p + " (" + ver + ")"); best[name] = (p, ver); }
            else Log("Trùng assembly " + name + ": bỏ " + p + " (" + ver + "), dùng " + b.Path + " (" + b.Version + ")");
        }
        foreach (var v in best.Values) keep.Add(v.Path);
        // RemoveAll keeps the survivors in their original order, so the list priority still holds.
        paths.RemoveAll(p => !keep.Contains(p));
    }

    // vinacad-load.txt: đặt cạnh .addin của bundle này, rồi thử các bundle
    // *.bundle (cha của thư mục Contents hiện tại) – mỗi bundle một file,
    // đường dẫn tính tương đối theo thư mục chứa file
    private static List<string> LoadLists(string loaderDir)
    {
        var found = new List<string>();
        string own = Path.Combine(loaderDir, "vinacad-load.txt");
        if (File.Exists(own)) found.Add(own); else Log("Không có " + own);

        try
        {
            // Goes up three levels, from VinaCAD to Contents to the bundle folder to its parent.
            // For example, C:\P\Loader.bundle\Contents\VinaCAD gives C:\P.
            string? bundlesRoot = Directory.GetParent(loaderDir)?.Parent?.Parent?.FullName; // ...\MIVELIA.VinaCADLoader.bundle\Contents\VinaCAD
            if (bundlesRoot != null && Directory.Exists(bundlesRoot))
            {
                var extra = new List<string>();
                foreach (var dir in Directory.GetDirectories(bundlesRoot, "*.bundle"))
                {
                    string list = Path.Combine(dir, "Contents", "VinaCAD", "vinacad-load.txt");
                    // Skips this bundle's own list, which is already first in found.
                    if (File.Exists(list) && !string.Equals(Path.GetFullPath(list), Path.GetFullPath(own), StringComparison.OrdinalIgnoreCase))
                        extra.Add(list);
                }
                extra.Sort(StringComparer.OrdinalIgnoreCase);
                found.AddRange(extra);
            }
        }
        catch (Exception ex) { Log("Quét bundle: " + ex.Message); }

        return found;
    }

    private static bool HasDrawing()
    {
        // A non-null working database counts as an open drawing. Any exception counts as none.
        try { return HostApplicationServices.WorkingDatabase != null; }
        catch { return false; }
    }

    private static void FlushActive()
    {
        try
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null) Flush(doc);
            else Log("Không có MdiActiveDocument");
        }
        catch (Exception ex) { Log("Flush: " + ex); }
    }

    private static void Flush(Document doc)
    {
        try
        {
            // FILEDIA 0 makes file prompts read from the command line, which lets the scripted
            // paths be typed in instead of a dialog opening.
            _oldFiledia = Application.GetSystemVariable("FILEDIA");
            Application.SetSystemVariable("FILEDIA", (short)0);
        }
        catch (Exception ex) { Log("FILEDIA: " + ex.Message); }

        _doc = doc;
        // Each path queued below produces one NETFRLOAD, so one completion is expected per path.
        _remaining = _pending.Count;
        _started = 0;
        // Đăng ký CommandWillStart để lọc chính xác lệnh NETFRLOAD.
        // App không phát CommandWillStart cho NETFRLOAD vẫn được xử lý
        // qua OnCommandDone (debounce theo thời gian).
        doc.CommandWillStart += OnCommandStart;
        // Handlers are attached before the script is sent, so no completion is missed.
        doc.CommandEnded += OnCommandEnded;
        doc.CommandCancelled += OnCommandCancelled;
        doc.CommandFailed += OnCommandFailed;

        var sb = new StringBuilder();
        foreach (var p in _pending)
        {
            // NETFRLOAD tokenize theo dấu trắng, nên dùng tên 8.3
            string arg = ShortPath(p);
            // Each newline acts as Enter: first for the command name, then for its path argument.
            sb.Append("NETFRLOAD\n").Append(arg).Append('\n');
            Log("NETFRLOAD " + arg + (arg == p ? "" : "  (" + p + ")"));
        }
        _pending.Clear();
        // The whole script is queued in one call. The commands run after this method returns, so
        // their results arrive only through the event handlers.
        doc.SendStringToExecute(sb.ToString(), true, false, false);
    }

    private static bool IsNetfrload(CommandEventArgs e) =>
        string.Equals(e.GlobalCommandName, "NETFRLOAD",
                      StringComparison.OrdinalIgnoreCase);

    private static void OnCommandStart(object sender, CommandEventArgs e)
    {
        if (IsNetfrload(e))
        {
            _sawStart = true;
            // Counts starts so that each end can be matched to one start.
            _started++;
        }
    }

    private static void OnCommandEnded(object sender, CommandEventArgs e) => OnCommandDone(e, "Ended");
    private static void OnCommandCancelled(object sender, CommandEventArgs e) => OnCommandDone(e, "Cancelled");
    private static void OnCommandFailed(object sender, CommandEventArgs e) => OnCommandDone(e, "Failed");

    private static void OnCommandDone(CommandEventArgs e, string kind)
    {
        try
        {
            if (!IsNetfrload(e)) return;

            var now = DateTime.UtcNow;

            if (_sawStart)
            {
                // Once starts are being tracked, an end with no open start is treated as a second
                // event for an already counted command and skipped.
                if (_started <= 0) { Log("NETFRLOAD " + kind + " (trùng, bỏ qua)"); return; }
                _started--;
            }
            else
            {
                // Time-based fallback. Completions at 0 ms and 300 ms count once; one at 600 ms
                // counts again.
                if ((now - _lastDone).TotalMilliseconds < CoalesceMs) { Log("NETFRLOAD " + kind + " (trùng theo thời gian, bỏ qua)"); return; }
            }
            _lastDone = now;

            Log("NETFRLOAD xong (" + kind + ")");
            // Only the final completion unhooks the handlers and restores FILEDIA; earlier ones
            // return here.
            if (--_remaining > 0) return;
            if (_doc != null)
            {
                _doc.CommandWillStart -= OnCommandStart;
                _doc.CommandEnded -= OnCommandEnded;
                _doc.CommandCancelled -= OnCommandCancelled;
                _doc.CommandFailed -= OnCommandFailed;
            }
            if (_oldFiledia != null)
                Application.SetSystemVariable("FILEDIA", _oldFiledia);
        }
        catch (Exception ex) { Log("CommandEnded: " + ex.Message); }
    }

    // NETFRLOAD tokenize dòng lệnh theo dấu trắng,
    // tên 8.3 không có dấu trắng nên dùng được cho đường dẫn có dấu cách
    private static string ShortPath(string p)
    {
        // Setting this environment variable to "1" sends the full paths unchanged.
        if (Environment.GetEnvironmentVariable("MIVELIA_VCLOADER_NO83") == "1") return p;
        try
        {
            var sb = new StringBuilder(1024);
            uint r = GetShortPathName(p, sb, (uint)sb.Capacity);
            // On success r is the length without the terminator. If the buffer is too small, r is
            // the size needed and is at least the capacity. Failure returns 0. In every case
            // except success the long path is used.
            if (r > 0 && r < sb.Capacity) return sb.ToString();
        }
        catch { }
        return p;
    }

    /// <summary>
    /// Nothing is undone here. The command handlers are removed only by the final completion.
    /// </summary>
    public void Terminate() { }

    private static void Log(string message)
    {
        try
        {
            string dir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MIVELIA");
            Directory.CreateDirectory(dir);
            // Each call appends one timestamped line. All errors are swallowed, so logging never
            // throws into its callers.
            File.AppendAllText(Path.Combine(dir, "VinaCADLoader.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
        catch { }
    }
}
