using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Prima.VinaCAD.ApplicationServices;
using Xunit;

namespace Program.Tests
{
    /// <summary>The VinaCAD loader started by the VinaCAD stand-in's host from a bundle folder.</summary>
    public class VinaCADLoaderTests
    {
        [Fact]
        public void LoadsEachListedAssemblyOnceTheNewestCopyAndRestoresFiledia()
        {
            string root = Path.Combine(Path.GetTempPath(), "vinacad-" + Guid.NewGuid().ToString("N"));
            string own = Path.Combine(root, "MIVELIA.VinaCADLoader.bundle", "Contents", "VinaCAD");
            string other = Path.Combine(root, "Other Tools.bundle", "Contents", "VinaCAD");
            Directory.CreateDirectory(own);
            Directory.CreateDirectory(other);
            string loader = Path.Combine(own, "MIVELIA.VinaCADLoader.dll");
            File.Copy(LoaderBuildOutput(), loader);
            SavePlugin(own, "VcDup", "1.0");
            SavePlugin(other, "VcDup", "2.0");
            SavePlugin(other, "VcOne", "1.0");
            File.WriteAllText(Path.Combine(own, "vinacad-load.txt"), "VcDup.dll\n");
            File.WriteAllText(Path.Combine(other, "vinacad-load.txt"), "# tools\nVcDup.dll\nVcOne.dll\n");

            var output = new StringWriter();
            VinaCAD.Host.Program.Run(new[] { loader }, output);
            string text = output.ToString();

            Assert.Contains("Loaded VcDup 2.0.0.0 from " + Path.Combine(other, "VcDup.dll"), text);
            Assert.Contains("Loaded VcOne 1.0.0.0 from " + Path.Combine(other, "VcOne.dll"), text);
            Assert.Equal(3, Regex.Matches(text, "Loaded ").Count); // the loader and the two plug-ins
            Assert.Equal((short)1, Application.GetSystemVariable("FILEDIA"));
            Directory.Delete(root, true);
        }

        /// <summary>Writes an empty assembly of the given name and version.</summary>
        static void SavePlugin(string dir, string name, string version)
        {
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName(name) { Version = new Version(version) }, AssemblyBuilderAccess.Save, dir);
            ab.DefineDynamicModule(name, name + ".dll");
            ab.Save(name + ".dll");
        }

        /// <summary>
        /// The loader reads the lists beside its own file, so it runs from a copy of its build output
        /// (which the test project builds but keeps out of its own folder).
        /// </summary>
        static string LoaderBuildOutput()
        {
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); // tests/Program.Tests/bin/<config>/net48
            string repo = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(repo, "001_MIVELIAVinaCADLoader", "bin", bin.Parent.Name, "net48", "MIVELIA.VinaCADLoader.dll");
        }
    }
}
