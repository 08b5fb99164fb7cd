using System;
using System.IO;

namespace lorlaVik
{
    /// <summary>
    /// A text log in the temp folder: %TEMP%\MIVELIA\path\name.log, one time-stamped line per
    /// LogWrite. A disabled log writes nothing, and a failed write is dropped so that logging never
    /// breaks the caller.
    /// </summary>
    public class Log
    {
        private static readonly object gate = new object();
        private readonly bool enabled;

        public string FileName { get; }

        public Log(string name, bool enabled, string path)
        {
            this.enabled = enabled;
            FileName = Path.Combine(Path.GetTempPath(), "MIVELIA", path ?? "", name + ".log");
        }

        public void LogWrite(string message)
        {
            if (!enabled) return;
            try
            {
                lock (gate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                    File.AppendAllText(FileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
