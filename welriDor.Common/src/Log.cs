/*
 * Appends one timestamped line per call to a single text file. The constructor creates the file's
 * folder first, so the first write does not fail on a missing directory. A lock keeps writes from
 * threads sharing one instance from running at the same time.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using welriDor.Common.Models.Enums;

namespace welriDor.Common
{
    /// <summary>
    /// A plain log file: one line per entry with time, status, calling method and message.
    /// </summary>
    public class Log
    {
        private readonly string _path;
        private readonly object _lock = new object();

        public Log(string path)
        {
            _path = path;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        public void Write(string message, LogStatus status, [CallerMemberName] string method = "")
        {
            lock (_lock)
            {
                File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{status}] {method}: {message}{Environment.NewLine}");
            }
        }

        public void Default(string message, [CallerMemberName] string method = "")
        {
            // Passes its own caller's name on, so the line names the real caller, not Default.
            Write(message, LogStatus.Default, method);
        }
    }
}
