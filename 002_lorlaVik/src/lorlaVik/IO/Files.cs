/*
 * Provides file-system, dialog and drawing-file helpers for a CAD add-in, along with FileSave,
 * which writes an object to XML and reads it back. The open and save dialog helpers first look up
 * a remembered path in Regs under a key path and key name. They use that path to seed the dialog,
 * and write the user's choice back only when the dialog returns OK, so each key keeps its own last
 * location. FileSave turns parallel short-name and extension lists into a dialog filter and gets
 * its path through Files.GetSavePath or Files.OpenFile. It serializes Content with ToXE, and reads
 * by calling ReadXML on a fresh instance of the content's runtime type. IsFileLocked is checked
 * before any delete or explorer launch.
 */
namespace lorlaVik.IO
{
    using global::lorlaVik.AutoCad;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Forms;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.Geometry;
    public static class Files
    {
        /// <summary>
        /// Starts the given file or URL through the shell, so the program associated with it opens
        /// it. Any exception is printed through EDs.Princ rather than thrown. Disposing the Process
        /// object only releases the handle; it does not end the launched program.
        /// </summary>
        public static void Start(string filename)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo = new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = filename
                    };
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                EDs.Princ(ex, "");
            }
        }
        /// <summary>
        /// Reads the link timestamp from the PE header of the assembly file. The int32 at byte 60
        /// is the offset of the PE signature, and the int32 eight bytes past that offset holds the
        /// link time as seconds since 1970 UTC. For example, a value of 128 at byte 60 puts the
        /// stamp at bytes 136 to 139. Only the first 2048 bytes are read, so the header must lie
        /// within them. The UTC time is then converted to target, or to the local zone when target
        /// is null.
        /// </summary>
        public static DateTime GetLinkerTime(this Assembly assembly,
                                    TimeZoneInfo target = null)
        {
            var filePath = assembly.Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, 2048);

            var offset = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            var secondsSince1970 = BitConverter.ToInt32(buffer, offset + c_LinkerTimestampOffset);
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

            var tz = target ?? TimeZoneInfo.Local;
            var localTime = TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);
            return localTime;
        }
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI. UriBuilder.Path returns its path part still escaped (a
                // space appears as %20), so UnescapeDataString restores it before the folder name
                // is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Recurses into each subfolder before testing it, so a chain of nested empty folders
        /// collapses from the bottom up in a single call. startLocation itself is never deleted,
        /// even when it ends up empty.
        /// </summary>
        public static void DeleteEmptyDirectory(string startLocation)
        {
            foreach (var directory in Directory.GetDirectories(startLocation))
            {
                DeleteEmptyDirectory(directory);
                if (Directory.GetFiles(directory).Length == 0 &&
                    Directory.GetDirectories(directory).Length == 0)
                {
                    Directory.Delete(directory, false);
                }
            }
        }
        public static string ReadResource(string name)
        {
            // Determine path
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = name;

            // Names that start with this prefix are treated as full manifest resource names. Any
            // other name is matched as a suffix, and Single throws unless exactly one resource
            // ends with it; for example, "a.xml" would match both "X.a.xml" and "X.ba.xml".
            if (!name.StartsWith("SignificantDrawerCompiler"))
                resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith(name));

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        public static bool Exists(string path) => File.Exists(path);
        /// <summary>
        /// Uses a new Guid as the name to get a unique path in the temp folder. Unlike
        /// Path.GetTempFileName, no file is created and no extension is added.
        /// </summary>
        public static string GetTempFileName() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());


        /// <summary>
        /// Save dialog với Regs quyết định mở lại một hay nhiều file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="kname"></param>
        /// <param name="prompt"></param>
        /// <param name="value"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static string GetSavePath(string path, string kname, string prompt = "", string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
        {
            string strFile = "";
            // The remembered path for this key replaces value, and the caller's value is passed
            // along to Regs.Get.
            value = Regs.Get<string>(path, kname, value, RegTFType.YesNo);
            SaveFileDialog ofd = new SaveFileDialog();
            ofd.Title = (prompt != "") ? prompt : "\nSelect file";
            ofd.Filter = filter;

            // An empty value leaves the dialog at its own starting folder. Otherwise the value is
            // split into InitialDirectory and FileName.
            if (value != "")
            {
                ofd.InitialDirectory = Path.GetDirectoryName(value);
                ofd.FileName = Path.GetFileName(value);
            }

            // Only an OK result stores the chosen path back under the key, so Cancel returns ""
            // and leaves the remembered path unchanged.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                strFile = ofd.FileName;
                Regs.Set(path, kname, ofd.FileName, RegTFType.YesNo);
            }

            return strFile;
        }
        /// <summary>
        /// Open dialog với Regs quyết định mở lại một hay nhiều file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="kname"></param>
        /// <param name="prompt"></param>
        /// <param name="value"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static string OpenFile(string path, string kname, string prompt = "", string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
        {
            string strFile = "";
            // Runs the single-select GetPath and returns its first entry, or "" when the dialog
            // was cancelled.
            var lst = GetPath(path, kname, false, prompt, value, filter);
            if (lst.Count > 0) strFile = lst[0];
            return strFile;
        }
        public static List<string> OpenFiles(string path, string kname, string prompt = "", string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
        {
            // Runs the same dialog with Multiselect on. An empty list means the dialog was
            // cancelled.
            return GetPath(path, kname, true, prompt, value, filter);
        }

        /// <summary>
        /// Choose file with value and save to regis key/path
        /// </summary>
        public static List<string> GetPath(string path, string kname, bool multiple = false, string prompt = "", string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
        {
            List<string> strFile = new List<string>();
            value = Regs.Get<string>(path, kname, value, RegTFType.YesNo);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = (prompt != "") ? prompt : "\nSelect file";
            ofd.Filter = filter;
            if (value != "")
            {
                ofd.InitialDirectory = Path.GetDirectoryName(value);
                ofd.FileName = Path.GetFileName(value);
            }
            ofd.Multiselect = multiple;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                foreach (var item in ofd.FileNames)
                {
                    strFile.Add(item);
                }
                // Only ofd.FileName, the first selected file, is remembered under the key, even
                // when several files are chosen.
                Regs.Set(path, kname, ofd.FileName, RegTFType.YesNo);
            }

            return strFile;
        }
        /// <summary>
        /// Walks the folder tree depth-first with an explicit stack instead of recursion, and
        /// lazily yields the files in each folder that match searchPattern. Because the stack is
        /// last-in first-out, the subfolders of a folder are visited in reverse of the order
        /// GetDirectories returns them. Each visited path and its found files are printed through
        /// EDs.Princ.
        /// </summary>
        public static IEnumerable<string> FolderToFile(string root, string searchPattern)
        {
            Stack<string> pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count != 0)
            {
                var path = pending.Pop();
                string[] next = null;
                try
                {
                    EDs.Princ("paht=" + path, "");
                    next = Directory.GetFiles(path, searchPattern);
                    EDs.Princ("Found file:" + string.Join("\n", next), "");
                }
                catch { }
                // next stays null when GetFiles threw, so that folder yields no files, but its
                // subfolders are still listed and pushed.
                if (next != null && next.Length != 0)
                    foreach (string file in next) yield return file;
                try
                {
                    next = Directory.GetDirectories(path);
                    foreach (string subdir in next) pending.Push(subdir);
                }
                catch { }
            }
        }
        /// <summary>
        /// Tries to open the file for reading with FileShare.None, which fails with IOException
        /// while another handle holds the file open. That failure is reported as true. A null,
        /// empty or missing path returns false without trying. Only IOException is caught here;
        /// other exceptions propagate.
        /// </summary>
        public static bool IsFileLocked(string f)
        {
            if (f == "" || f == null || !File.Exists(f)) return false;
            FileInfo file = new FileInfo(f);
            //check read or write permission (due to the file may be read only)
            //or lock VOD

            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        public static int Compare(string kpath, string kname)
        {
            // Compares the last-write time of the file whose path is stored under the key with the
            // time Regs.GetDateTime returns for the same key. A positive result means the file was
            // written later than that time.
            var dtWrite = File.GetLastWriteTime(Regs.Get(kpath, kname, "", RegTFType.YesNo));
            var dtRegs = Regs.GetDateTime(kpath, kname);
            return dtWrite.CompareTo(dtRegs);
        }
        static List<string> ReadAllLines(string path)
        {
            List<string> rs = new List<string>();
            // A missing file gives an empty list instead of an exception.
            if (File.Exists(path))
            {
                foreach (var item in File.ReadAllLines(path))
                {
                    rs.Add(item);
                }
            }
            return rs;
        }
        /// <summary>
        /// Loads the DWG into a separate Database, then clones every model-space entity into the
        /// returned collection, scaled about the origin when scale is not 1. A missing path returns
        /// an empty collection. The clones belong to no database, so the caller must add them to
        /// one or dispose them.
        /// </summary>
        public static DBObjectCollection ReadDWG(string path, double scale = 1)
        {
            DBObjectCollection vals = new DBObjectCollection();
            if (File.Exists(path))
            {
                // The arguments false and true create a database with no default drawing content
                // that is not tied to any open document.
                using (Database dbThePlot = new Database(false, true))
                {
                    // Read the DWG into a side database
                    dbThePlot.ReadDwgFile(path, FileOpenMode.OpenForReadAndReadShare, true, null);
                    // Close the DWG file
                    dbThePlot.CloseInput(true);
                    using (Transaction acTrans = dbThePlot.TransactionManager.StartTransaction())
                    {
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(dbThePlot), OpenMode.ForRead) as BlockTableRecord;
                        foreach (ObjectId item in acBlkTblRec)
                        {
                            Entity getEnt = acTrans.GetObject(item, OpenMode.ForRead) as Entity;
                            if (getEnt != null)
                            {
                                var clone = getEnt.Clone() as Entity;
                                // A scale of 1 skips the transform. With a scale of 2, a point at
                                // (1,1) moves to (2,2).
                                if (scale != 1)
                                {
                                    clone.TransformBy(Matrix3d.Scaling(scale, new Point3d(0, 0, 0)));
                                }
                                vals.Add(clone);
                            }
                        }
                        acTrans.Commit();
                    }
                    dbThePlot.Dispose();
                }
            }
            return vals;
        }
        public static void OpenWithDefaultApp(string path)
        {
            // Passing the quoted path to explorer opens a file with its associated program, or
            // opens a folder in a window. Quoting keeps paths with spaces in one argument. A
            // locked file is skipped without any message.
            if ((File.Exists(path) && !Files.IsFileLocked(path)) || Directory.Exists(path))
            {
                var process = new Process();
                process.StartInfo.FileName = "explorer";
                process.StartInfo.Arguments = "\"" + path + "\"";
                process.Start();
            }
        }
        public static void OpenFolderAndSelectFile(string path)
        {
            if (File.Exists(path) && !Files.IsFileLocked(path))
            {
                var process = new Process();
                process.StartInfo.FileName = "explorer";
                // The /select switch opens the parent folder with this file highlighted.
                process.StartInfo.Arguments = "/select, \"" + path + "\"";
                process.Start();
            }
        }
    }

    /// <summary>
    /// Pairs a dialog key with a content object so that the object can be saved to a chosen file
    /// and read back into a new instance of the same type.
    /// </summary>
    public class FileSave
    {
        public Type Type;
        public string kpath { get; set; }
        public string kname { get; set; }
        /// <summary>
        /// Builds one filter per index, up to the length of the shorter of ShortName and Extension.
        /// For example, "Path file|Path txt" with "xml|txt" gives "Path file file (*.xml)|*.xml"
        /// and "Path txt file (*.txt)|*.txt". Extra entries in the longer list are dropped, and
        /// "All files" is appended when AllFile is set.
        /// </summary>
        public List<string> Filters
        {
            get
            {
                List<string> rs = new List<string>();
                for (int i = 0; i < Math.Min(ShortName.Count, Extension.Count); i++)
                {
                    rs.Add(ShortName[i] + " file (*." + Extension[i] + ")|*." + Extension[i]);
                }
                if (AllFile) rs.Add("All files (*.*)|*.*");
                return rs;
            }

        }
        public List<string> Extension { get; set; }//xml|txt|All types

        public List<string> ShortName { get; set; }//Path file|Path txt|All files

        public string DefaultLocation { get; set; }

        public string Caption { get; set; }

        public string Path { get; set; }
        public bool AllFile { get; set; }
        /// <summary>
        /// _content must not be null, because its runtime type is read here and Read later uses it
        /// to create the instance that the XML is loaded into. Both _shortname and _extension are
        /// split on '|' and trimmed.
        /// </summary>
        public FileSave(
            string _kpath,
            string _kname,
            string _default,
            object _content,//Object to save to xml or txt
            string _shortname,//Path file|Path txt|All files
            string _extension = "any",//xml|txt|All types
            bool _allfile = false,//Specify extended to other files
            string _caption = "")
        {
            Caption = _caption;
            Content = _content;
            kpath = _kpath;
            kname = _kname;
            DefaultLocation = _default;
            ShortName = _shortname.Split('|').Select(x => x.Trim()).ToList();
            Extension = _extension.Split('|').Select(x => x.Trim()).ToList();
            AllFile = _allfile;
            Type = _content.GetType();
        }
        public object Content { get; set; }
        /// <summary>
        /// Returns false when there is no content, when the save dialog is cancelled, or when the
        /// user cancels at the locked-file prompt. Otherwise it writes the file and returns true.
        /// </summary>
        public bool Save()
        {
            if (Content == null) return false;
            List<string> filters = new List<string>();
            // Builds the same filters as the Filters property.
            for (int i = 0; i < Math.Min(ShortName.Count, Extension.Count); i++)
            {
                filters.Add(ShortName[i] + " file (*." + Extension[i] + ")|*." + Extension[i]);
            }
            if (AllFile) filters.Add("All files (*.*)|*.*");
            Path = Files.GetSavePath(kpath, kname, "Save as", DefaultLocation, string.Join("|", filters));
            if (Path == "") return false;
            //if exist, delete first
            while (File.Exists(Path))
            {
                if (!Files.IsFileLocked(Path))
                {
                    File.Delete(Path);
                    break;
                }
                // Yes asks for another path. No keeps the current path and tests it again, so a
                // file still locked is never written. Cancel returns false without writing.
                var answer = System.Windows.MessageBox.Show("The file was currently open in another app. Do you want to specify a new file name?\n - " + Path,
                    Caption, MessageBoxButton.YesNoCancel);
                if (answer == MessageBoxResult.No) continue;
                if (answer != MessageBoxResult.Yes)
                {
                    return false;
                }
                Path = Files.GetSavePath(kpath, kname, "Save as", DefaultLocation, string.Join("|", filters));
                if (Path == "") return false;
            }
            // Writes the text of Content.ToXE() to Path. By this point any earlier file at that
            // path has been deleted.
            File.WriteAllText(Path, Content.ToXE().ToString());
            return true;
        }
        public string GetOpenPath()
        {
            // Stores the chosen path in Path as well as returning it. Cancelling sets Path to "".
            return Path = Files.OpenFile(kpath, kname, "Open", DefaultLocation, string.Join("|", Filters));
        }
        public string GetSavePath()
        {
            return Path = Files.GetSavePath(kpath, kname, "Save as", DefaultLocation, string.Join("|", Filters));
        }
        /// <summary>
        /// When readXML is false, returns default(T) without reading the file, although the open
        /// dialog may already have set Path. Activator needs a parameterless constructor on Type,
        /// and the cast throws if T does not match Type.
        /// </summary>
        public T Read<T>(bool readXML)
        {
            // Only a null or empty Path triggers the open dialog.
            if (string.IsNullOrEmpty(Path)) Path = GetOpenPath();
            if (!Files.Exists(Path)) return default(T);
            if (readXML)
            {
                var str = File.ReadAllText(Path);
                Object o = Activator.CreateInstance(Type);
                o.ReadXML(str);
                return (T)o;
            }
            return default(T);
        }
        /// <summary>
        /// Opens no dialog and checks no file existence, so File.ReadAllText throws when Path is
        /// null or missing.
        /// </summary>
        public T Read<T>()
        {
            var str = File.ReadAllText(Path);
            Object o = Activator.CreateInstance(Type);
            o.ReadXML(str);
            return (T)o;
        }

    }
    public static class FileSaveExtensions
    {
        /// <summary>
        /// Read content from XML file
        /// </summary>
        public static T InitFromFile<T>(this Type t, string path = "")
        {
            // With the default path "", Exists fails and default(T) is returned.
            if (!Files.Exists(path)) return default(T);
            var str = File.ReadAllText(path);
            Object o = Activator.CreateInstance(t);
            o.ReadXML(str);
            return (T)o;
        }
        /// <summary>
        /// Save to XML file
        /// </summary>
        public static void SaveToFile<T>(this T t, string path = "")
        {
            // A locked file is kept and a message is written. Because the file still exists, the
            // check that follows skips the write entirely.
            if (File.Exists(path))
            {
                if (!Files.IsFileLocked(path))
                {
                    File.Delete(path);
                }
                else
                    EDs.WriteLine("The file was currently open in another app.", "");
            }
            if (!File.Exists(path))
            {
                File.WriteAllText(path, t.ToXE().ToString());
            }
        }
    }

    public static class Paths
    {
        /// <summary>
        /// Returns the folder of the executing assembly's file, taken from Location rather than
        /// CodeBase.
        /// </summary>
        public static string DllDirectory =>
            Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        public static string[] GetFiles(this string path, string fileter = "*.*", SearchOption so = SearchOption.TopDirectoryOnly)
            => Directory.GetFiles(path, fileter, so);
    }
}
