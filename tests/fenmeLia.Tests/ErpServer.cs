using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace fenmeLia.Tests
{
    /// <summary>
    /// Starts the built ERP database stand-in (stubs/ErpDatabase) with dotnet on a free loopback
    /// port (--port 0: the server prints the port it got), waits for its ready line and stops it
    /// on dispose. Every instance has its own fresh demo database in a temporary file.
    /// </summary>
    public sealed class ErpServer : IDisposable
    {
        private readonly System.Diagnostics.Process _process;
        private readonly string _dbFile = Path.Combine(Path.GetTempPath(), "erpdb-test-" + Guid.NewGuid().ToString("N") + ".db");

        public int Port { get; }
        public string ConnectionString => $"Data Source=127.0.0.1,{Port};Initial Catalog=NETSISDEMO;User ID=sa;Password=netsis;";

        public ErpServer()
        {
            _process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo("dotnet", $"\"{FindDll()}\" --port 0 --keep \"{_dbFile}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            var output = new StringBuilder();
            var ready = new ManualResetEventSlim();
            int port = 0;
            DataReceivedEventHandler onLine = (s, e) =>
            {
                if (e.Data == null) return;
                lock (output) output.AppendLine(e.Data);
                var m = Regex.Match(e.Data, @"^ERPDB listening on 127\.0\.0\.1:(\d+)");
                if (m.Success) { port = int.Parse(m.Groups[1].Value); ready.Set(); }
            };
            _process.OutputDataReceived += onLine;
            _process.ErrorDataReceived += onLine;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                lock (output) throw new InvalidOperationException("ErpDatabase did not start:\n" + output);
            }
            Port = port;
        }

        private static string FindDll()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && dir.GetFiles("fenmeLia.sln*").Length == 0)
                dir = dir.Parent;
            if (dir == null) throw new FileNotFoundException("fenmeLia.sln not found above " + AppDomain.CurrentDomain.BaseDirectory);
            foreach (var configuration in new[] { "Debug", "Release" })
            {
                var dll = Path.Combine(dir.FullName, "stubs", "ErpDatabase", "bin", configuration, "net10.0", "ErpDatabase.dll");
                if (File.Exists(dll)) return dll;
            }
            throw new FileNotFoundException("ErpDatabase.dll is not built; run dotnet build first.");
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException) { }
            _process.Dispose();
            try { File.Delete(_dbFile); } catch (IOException) { }
        }
    }
}
