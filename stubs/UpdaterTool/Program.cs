// Stand-in for the MIVELIA updater tool (MIVELIAUpdater.exe): --prepare downloads, checks and unzips
// each pending bundle; --install --wait-pid N waits for the CAD to exit, replaces the bundle folders
// and writes last-result.json.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;

namespace MIVELIA.Updater
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Contains("--prepare"))
                foreach (PendingInstall p in PendingInstall.LoadAll())
                    if (p.State != PendingInstall.StateStaged) Stage(p);
            if (!args.Contains("--install")) return 0;

            int i = Array.IndexOf(args, "--wait-pid");
            if (i >= 0 && i + 1 < args.Length) WaitForExit(int.Parse(args[i + 1], CultureInfo.InvariantCulture));
            var result = new UpdateResult();
            foreach (PendingInstall p in PendingInstall.LoadAll())
            {
                if (p.State != PendingInstall.StateStaged) Stage(p);
                if (p.State == PendingInstall.StateError)
                {
                    // Reported once; the user queues it again with <code>UPDATE.
                    result.Failed.Add(p.AppCode + ": " + p.Error);
                    PendingInstall.Delete(p.AppCode);
                    continue;
                }
                try
                {
                    Replace(p.StagedDir, p.Target);
                    result.Done.Add(p.AppCode + " " + p.Version);
                    PendingInstall.Delete(p.AppCode);
                    Directory.Delete(p.WorkDir, true);
                    Log("installed " + p.AppCode + " " + p.Version + " into " + p.Target);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Still staged: installed at the next close.
                    result.Waiting.Add(p.AppCode + " " + p.Version);
                    Log("waiting " + p.AppCode + ": " + ex.Message);
                }
            }
            result.FinishedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            result.Save();
            return 0;
        }

        /// <summary>Downloads the bundle zip, checks its SHA-256 and unzips it into the work folder.</summary>
        private static void Stage(PendingInstall p)
        {
            try
            {
                string dir = Path.Combine(p.WorkDir, "staged");
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                string zip = Path.Combine(p.WorkDir, "bundle.zip");
                if (p.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    using (var web = new WebClient()) web.DownloadFile(p.Url, zip);
                else File.Copy(p.Url, zip, true);
                string sha = PendingInstall.Sha256Of(zip);
                if (!string.Equals(sha, p.Sha256, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("SHA-256 mismatch: " + sha + " instead of " + p.Sha256);
                ZipFile.ExtractToDirectory(zip, dir);
                File.Delete(zip);
                // A zip holding a single folder (the .bundle itself) stages that folder.
                string[] top = Directory.GetFileSystemEntries(dir);
                p.StagedDir = top.Length == 1 && Directory.Exists(top[0]) ? top[0] : dir;
                p.State = PendingInstall.StateStaged;
                p.Error = null;
                Log("staged " + p.AppCode + " " + p.Version + " in " + p.StagedDir);
            }
            catch (Exception ex)
            {
                p.State = PendingInstall.StateError;
                p.Error = ex.Message;
                Log("error " + p.AppCode + ": " + ex.Message);
            }
            p.Save();
        }

        private static void WaitForExit(int pid)
        {
            // Polled: under Mono WaitForExit returns at once for a process that is not our child.
            try { using (Process p = Process.GetProcessById(pid)) while (!p.HasExited) Thread.Sleep(250); }
            catch (ArgumentException) { } // already gone
        }

        /// <summary>Swaps the bundle folder for the staged copy, putting the old one back on failure.</summary>
        private static void Replace(string staged, string target)
        {
            string old = target + ".old";
            if (Directory.Exists(old)) Directory.Delete(old, true);
            if (Directory.Exists(target)) Directory.Move(target, old);
            try { Copy(staged, target); }
            catch
            {
                if (Directory.Exists(target)) Directory.Delete(target, true);
                if (Directory.Exists(old)) Directory.Move(old, target);
                throw;
            }
            if (Directory.Exists(old)) Directory.Delete(old, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        private static void Log(string line)
        {
            Directory.CreateDirectory(PendingInstall.UpdatesRoot);
            File.AppendAllText(Path.Combine(PendingInstall.UpdatesRoot, "log.txt"),
                DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " " + line + Environment.NewLine);
        }
    }
}
