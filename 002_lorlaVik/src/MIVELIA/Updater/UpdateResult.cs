/*
 * Holds the outcome of the last install run in last-result.json under the updates root: four lists
 * of plugin names plus a finish time. Save writes the JSON by hand using PendingInstall's string
 * escaping and swaps it in through a .tmp file. FromJson reads it back through MiniJson. Load
 * reads the file and leaves it in place. Take renames the file before reading it, so only one
 * caller gets a given result. Describe turns a result into a title and a multi-line message.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Kết quả lần cài gần nhất do MIVELIAUpdater.exe ghi ra sau khi đóng
    /// AutoCAD. Add-in lấy nó lên và HIỆN CHO USER THẤY.
    /// </summary>
    public sealed class UpdateResult
    {
        public List<string> Done = new List<string>();
        public List<string> Licensed = new List<string>();
        public List<string> Failed = new List<string>();
        public List<string> Waiting = new List<string>();
        public string FinishedUtc;

        public static string FilePath
        {
            get { return Path.Combine(PendingInstall.UpdatesRoot, "last-result.json"); }
        }

        public bool IsEmpty
        {
            // Licensed is not checked, so a result holding only Licensed names counts as empty.
            get { return Done.Count == 0 && Failed.Count == 0 && Waiting.Count == 0; }
        }

        /// <summary>Tiêu đề + nội dung ngắn gọn cho 1 alert.</summary>
        public void Describe(out string title, out string message)
        {
            // Failures outrank completed updates, which outrank waiting ones; Done=["A"] with
            // Failed=["B"] gets the warning title. With all lists empty, the waiting title is
            // used.
            title = Failed.Count > 0
                ? "⚠️ MIVELIA Plugin Updater: có bản chưa cài được"
                : Done.Count > 0
                    ? "✅ MIVELIA Plugin Updater: đã cập nhật"
                    : "⏳ MIVELIA Plugin Updater: còn bản chờ cài";

            var sb = new System.Text.StringBuilder();
            // The done section comes first and needs no separator. Each later section goes through
            // Line.
            if (Done.Count > 0) sb.Append("Đã cập nhật: ").Append(string.Join(", ", Done)).Append('.');
            if (Licensed.Count > 0)
                Line(sb).Append("Đã làm mới bản quyền: ").Append(string.Join(", ", Licensed)).Append('.');
            // Failed entries are joined with semicolons and get no closing period, unlike the
            // other sections.
            if (Failed.Count > 0) Line(sb).Append("Chưa cài được: ").Append(string.Join("; ", Failed));
            if (Waiting.Count > 0) Line(sb).Append("Đang chờ: ").Append(string.Join(", ", Waiting)).Append(" - sẽ cài tiếp khi đóng AutoCAD lần sau.");
            message = sb.ToString();
        }

        private static System.Text.StringBuilder Line(System.Text.StringBuilder sb)
        {
            // A newline is added only after existing text, so the message never starts with a
            // blank line.
            return sb.Length > 0 ? sb.Append('\n') : sb;
        }

        public void Save()
        {
            Directory.CreateDirectory(PendingInstall.UpdatesRoot);
            var sb = new System.Text.StringBuilder();
            // finishedUtc is written first without a comma. Each AppendArray call starts with
            // ",\n", which keeps the separators correct.
            sb.Append("{\n  \"finishedUtc\": ");
            PendingInstall.AppendJsonString(sb, FinishedUtc);
            AppendArray(sb, "done", Done);
            AppendArray(sb, "licensed", Licensed);
            AppendArray(sb, "failed", Failed);
            AppendArray(sb, "waiting", Waiting);
            sb.Append("\n}\n");
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new System.Text.UTF8Encoding(false));
            // File.Move does not overwrite, so the old result is removed right before the temp
            // file takes its name.
            if (File.Exists(FilePath)) File.Delete(FilePath);
            File.Move(tmp, FilePath);
        }

        private static void AppendArray(System.Text.StringBuilder sb, string name, List<string> items)
        {
            sb.Append(",\n  \"").Append(name).Append("\": [");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                PendingInstall.AppendJsonString(sb, items[i]);
            }
            sb.Append(']');
        }

        public static UpdateResult Load()
        {
            try
            {
                // Any read or parse error gives null, and the file is left in place.
                return File.Exists(FilePath) ? FromJson(File.ReadAllText(FilePath, System.Text.Encoding.UTF8)) : null;
            }
            catch { return null; }
        }

        /// <summary>Đọc rồi XÓA, để mỗi kết quả chỉ báo đúng một lần.</summary>
        public static UpdateResult Take()
        {
            var path = FilePath;
            if (!File.Exists(path)) return null;
            // Đổi tên trước khi đọc để chỉ một bên nhận được kết quả.
            var taken = path + "." + Guid.NewGuid().ToString("N") + ".taken";
            // The rename is a single step. If the file is already gone or locked, it is treated as
            // having nothing to report.
            try { File.Move(path, taken); }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
            try
            {
                return FromJson(File.ReadAllText(taken, System.Text.Encoding.UTF8));
            }
            catch { return null; }
            finally
            {
                // The renamed file is deleted whether or not parsing succeeded, so a corrupt
                // result is discarded rather than read again.
                try { File.Delete(taken); } catch { }
            }
        }

        public static UpdateResult FromJson(string json)
        {
            var obj = MiniJson.Parse(json.TrimStart('\uFEFF')) as Dictionary<string, object>;
            if (obj == null) return null;
            Func<string, List<string>> arr = k =>
            {
                var list = new List<string>();
                object v;
                // A missing or non-array key gives an empty list, never null. Non-string items are
                // dropped.
                if (obj.TryGetValue(k, out v) && v is List<object> raw)
                    foreach (var x in raw) { var s = x as string; if (s != null) list.Add(s); }
                return list;
            };
            return new UpdateResult
            {
                FinishedUtc = obj.TryGetValue("finishedUtc", out var f) ? f as string : null,
                Done = arr("done"), Licensed = arr("licensed"),
                Failed = arr("failed"), Waiting = arr("waiting")
            };
        }
    }
}
