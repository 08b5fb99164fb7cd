/*
 * Tests for the updater and its separate tool, with every file and registry value kept inside a
 * temporary folder and restored afterwards. The constructor creates that folder and points the
 * updates root and the ManifestUrl value at it. It also clears the app's registry key and makes
 * checks always run and install automatically. Dispose reverses each of these steps. Tests write a
 * manifest naming the tool's build output and a bundle or zip. They then drive the check, the
 * tool's --prepare and --install runs, and finally a real host start that reports the result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using MIVELIA.Updater;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The updater against a local manifest (its registry value ManifestUrl) and the updater tool
    /// stand-in, with the pending and result files in a temp folder (MIVELIA_UPDATES_ROOT).
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        const string AppKey = MiveliaUpdater.RegRoot + @"\TBTP";
        /// <summary>
        /// A unique folder per test instance, so parallel or repeated runs never share pending or
        /// result files.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        readonly object manifestUrl; // the value before the test, put back after it

        public UpdaterTests()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("MIVELIA_UPDATES_ROOT", Path.Combine(root, "updates"));
            // Removing the app's key first means no skip, remind or registration left by an
            // earlier test affects this one.
            Registry.CurrentUser.DeleteSubKeyTree(AppKey, false);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(MiveliaUpdater.RegRoot))
            {
                manifestUrl = k.GetValue("ManifestUrl");
                k.SetValue("ManifestUrl", Path.Combine(root, "manifest.json"));
            }
            MiveliaUpdater.CheckFrequency = UpdateCheckFrequency.Always;
            MiveliaUpdater.AutoInstall = true;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MIVELIA_UPDATES_ROOT", null);
            Registry.CurrentUser.DeleteSubKeyTree(AppKey, false);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(MiveliaUpdater.RegRoot))
                if (manifestUrl != null) k.SetValue("ManifestUrl", manifestUrl);
                else k.DeleteValue("ManifestUrl", false);
            // Runs last, after the environment and registry are restored, and removes the
            // manifest, bundles and updates together.
            Directory.Delete(root, true);
        }

        [Fact]
        public void NewerVersionIsStagedInstalledAtQuitAndReportedAtNextStart()
        {
            string bundle = Bundle("installed", "1.0.0");
            string zip = Path.Combine(root, "tbtp-1.1.0.zip");
            ZipFile.CreateFromDirectory(Path.GetDirectoryName(Bundle("new", "1.1.0")), zip);
            Register("1.0.0", bundle);
            // The manifest's digest is computed from the zip just written, so the check accepts
            // the download.
            WriteManifest("1.1.0", "", zip, PendingInstall.Sha256Of(zip));

            MiveliaUpdater.CheckResult check = MiveliaUpdater.RunManualCheck();

            Assert.Equal("1.1.0", check.Updates.Single().Latest.Version);
            // The check queues the install, fetches the tool named in the manifest and starts it with --prepare.
            PendingInstall pending = null;
            // Polls up to 300 times at 100 ms, about 30 seconds, because the tool stages the
            // bundle in its own process after the check returns.
            for (int i = 0; i < 300 && pending?.State != PendingInstall.StateStaged; i++, Thread.Sleep(100))
                pending = PendingInstall.Load("TBTP");
            Assert.Equal(PendingInstall.StateStaged, pending?.State);
            Assert.Contains("1.1.0", File.ReadAllText(Path.Combine(pending.StagedDir, "PackageContents.xml")));

            // A short-lived process supplies the pid that --wait-pid waits on before the tool
            // installs.
            using (Process cad = Process.Start("sleep", "1")) // the CAD that quits
                RunTool(PendingInstall.ToolPath, "--install --wait-pid " + cad.Id);

            Assert.Contains("1.1.0", File.ReadAllText(Path.Combine(bundle, "PackageContents.xml")));
            Assert.Null(PendingInstall.Load("TBTP"));
            // The next start: the plug-in reports the tool's result when the CAD first goes idle.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Starts the host executable with the plug-in as its argument; closing standard input
            // right away lets the host start, go idle and exit, so ReadToEnd returns.
            var host = new ProcessStartInfo(Path.Combine(bin, "zwcad.exe"), Path.Combine(bin, "TraceBoundary.dll"))
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process cad = Process.Start(host))
            {
                cad.StandardInput.Close();
                string text = cad.StandardOutput.ReadToEnd();
                Assert.Matches(@"\[MIVELIA\] .*\n.*TBTP 1\.1\.0", text);
            }
            // The result file is deleted once reported, so a later start says nothing.
            Assert.False(File.Exists(UpdateResult.FilePath)); // reported once
        }

        [Fact]
        public void OffersNewerVersionsHonouringSkipRemindAndMinimumVersion()
        {
            Register("1.0.0", Bundle("installed", "1.0.0"));
            Func<string, string, AvailableUpdate> offer = (version, min) =>
            {
                // The URL and digest are never fetched here: FindUpdates only compares versions
                // and settings against the manifest.
                WriteManifest(version, min, "none.zip", "00");
                return MiveliaUpdater.FindUpdates(false).SingleOrDefault();
            };

            Assert.Null(offer("1.0.0", ""));
            AvailableUpdate u = offer("1.0.1", "");
            Assert.False(u.Mandatory);
            MiveliaUpdater.SkipVersion(u);
            Assert.Null(offer("1.0.1", ""));
            // Installed 1.0.0 is below the minimum 1.0.1, which makes the update mandatory and
            // overrides the skip.
            Assert.True(offer("1.0.1", "1.0.1").Mandatory); // below minVersion: the skip doesn't hold
            u = offer("1.0.2", ""); // a skip holds for that version only
            MiveliaUpdater.RemindLater(u, TimeSpan.FromDays(1));
            Assert.Null(offer("1.0.2", ""));
            // Passing true counts as a manual check, which ignores the remind-later date that
            // hides 1.0.2 from the automatic check.
            Assert.NotNull(MiveliaUpdater.FindUpdates(true).SingleOrDefault()); // a manual check lists it
        }

        [Theory]
        [InlineData("1.10", "1.9", 1)]
        [InlineData("1.2", "1.2.0", 0)]
        [InlineData("v1.2.3-beta", "1.2.3", 0)]
        [InlineData("1.2.3", "1.3", -1)]
        public void ComparesVersionsPartByPart(string a, string b, int expected)
        {
            // Parts compare as numbers, so 1.10 > 1.9. Missing parts count as zero, so 1.2 equals
            // 1.2.0. The v prefix and the -beta suffix do not count, so v1.2.3-beta equals 1.2.3.
            Assert.Equal(expected, UpdateManifest.CompareVersion(a, b));
        }

        [Fact]
        public void ToolRefusesABundleWithTheWrongChecksum()
        {
            string bundle = Bundle("installed", "1.0.0");
            string zip = Path.Combine(root, "tbtp.zip");
            ZipFile.CreateFromDirectory(Path.GetDirectoryName(Bundle("new", "1.1.0")), zip);
            // The saved pending install carries a checksum that does not match the zip, as the
            // tool's error state below shows.
            new PendingInstall { AppCode = "TBTP", Version = "1.1.0", Url = zip, Sha256 = new string('0', 64), Target = bundle }.Save();

            RunTool(ToolBuildOutput(), "--prepare");
            Assert.Equal(PendingInstall.StateError, PendingInstall.Load("TBTP").State);
            // Install still runs after a failed prepare; it records the failure, leaves the bundle
            // at 1.0.0 and clears the pending install.
            RunTool(ToolBuildOutput(), "--install");

            Assert.StartsWith("TBTP: SHA-256 mismatch", UpdateResult.Load().Failed.Single());
            Assert.Contains("1.0.0", File.ReadAllText(Path.Combine(bundle, "PackageContents.xml")));
            Assert.Null(PendingInstall.Load("TBTP"));
        }

        /// <summary>A bundle folder root/dir/TraceBoundary.bundle with its PackageContents.xml.</summary>
        string Bundle(string dir, string version)
        {
            // Each dir gets its own bundle folder, so the installed and the new bundle stay
            // separate and only their AppVersion differs.
            string bundle = Path.Combine(root, dir, "TraceBoundary.bundle");
            Directory.CreateDirectory(bundle);
            File.WriteAllText(Path.Combine(bundle, "PackageContents.xml"),
                "<ApplicationPackage Name=\"Trace Boundary\" AppVersion=\"" + version + "\" />");
            return bundle;
        }

        void WriteManifest(string version, string minVersion, string url, string sha256)
        {
            // The updater entry names the tool's build output with its real digest, so the check
            // can fetch and verify the tool before it starts it.
            string tool = ToolBuildOutput();
            File.WriteAllText(Path.Combine(root, "manifest.json"),
                "{ \"updater\": { \"version\": \"1.0\", \"url\": \"" + tool + "\", \"sha256\": \"" + PendingInstall.Sha256Of(tool) + "\" },\n" +
                "  \"apps\": { \"TBTP\": { \"version\": \"" + version + "\", \"minVersion\": \"" + minVersion +
                "\", \"url\": \"" + url + "\", \"sha256\": \"" + sha256 + "\" } } }");
        }

        /// <summary>What MiveliaUpdater.Start records for the loaded plug-in.</summary>
        static void Register(string version, string bundleDir) =>
            typeof(MiveliaUpdater).GetMethod("Register", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "TBTP", "Trace Boundary", version, bundleDir });


        static void RunTool(string exe, string args)
        {
            // Fails the test if the tool does not exit within 60 seconds instead of hanging the
            // run.
            using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false }))
                Assert.True(p.WaitForExit(60000));
        }

        /// <summary>The updater tool stand-in in its own build output (the test project builds it).</summary>
        static string ToolBuildOutput()
        {
            // The trailing separator is trimmed so that Parent steps up from net48 itself.
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); // tests/Program.Tests/bin/<config>/net48
            // Five steps up: net48, then the configuration, bin, Program.Tests and tests, reaching
            // the repository root.
            string repo = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            // Uses the same configuration name as the test build, so a Debug test run finds the
            // Debug tool.
            return Path.Combine(repo, "stubs", "UpdaterTool", "bin", bin.Parent.Name, "net48", "MIVELIAUpdater.exe");
        }
    }
}
