using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace fenmeLia.Tests
{
    /// <summary>
    /// Starts a built stand-in server of stubs/ with dotnet, waits for its ready line and stops it
    /// on dispose.
    /// </summary>
    public abstract class StandIn : IDisposable
    {
        private readonly System.Diagnostics.Process _process;

        /// <summary>
        /// The ready line's match.
        /// </summary>
        protected Match Ready { get; private set; }

        protected StandIn(string project, string arguments, string readyLine)
        {
            _process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo("dotnet", $"\"{Path.Combine(Root.FullName, "stubs", project, "bin", "Debug", "net10.0", project + ".dll")}\" {arguments}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            var output = new StringBuilder();
            var ready = new ManualResetEventSlim();
            DataReceivedEventHandler onLine = (s, e) =>
            {
                if (e.Data == null) return;
                lock (output) output.AppendLine(e.Data);
                var m = Regex.Match(e.Data, readyLine);
                if (m.Success && Ready == null) { Ready = m; ready.Set(); }
            };
            _process.OutputDataReceived += onLine;
            _process.ErrorDataReceived += onLine;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                lock (output) throw new InvalidOperationException(project + " did not start:\n" + output);
            }
        }

        /// <summary>
        /// The repository: the folder above the tests' output that holds the solution.
        /// </summary>
        public static DirectoryInfo Root
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir.GetFiles("fenmeLia.slnx").Length == 0)
                    dir = dir.Parent;
                return dir;
            }
        }

        public virtual void Dispose()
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
        }
    }

    /// <summary>
    /// The ERP database stand-in on a free port (--port 0: it prints the port it got), with its
    /// own fresh demo database in a temporary file.
    /// </summary>
    public sealed class ErpServer : StandIn
    {
        private readonly string _dbFile;

        public ErpServer() : this(Path.Combine(Path.GetTempPath(), $"erpdb-test-{Guid.NewGuid():N}.db"))
        {
        }

        private ErpServer(string dbFile) : base("ErpDatabase", $"--port 0 --keep \"{dbFile}\"", @"^ERPDB listening on 127\.0\.0\.1:(\d+)")
        {
            _dbFile = dbFile;
        }

        public int Port => int.Parse(Ready.Groups[1].Value);

        public string ConnectionString => $"Data Source=127.0.0.1,{Port};Initial Catalog=NETSISDEMO;User ID=sa;Password=netsis;";

        public override void Dispose()
        {
            base.Dispose();
            try { File.Delete(_dbFile); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The bank service stand-in on a free port. BaseUrl ends with '/', as the plug-in's
    /// LoginSettings.Connection does.
    /// </summary>
    public sealed class BankServer : StandIn
    {
        public BankServer() : base("BankService", "--port 0", @"^BANKSERVICE listening on (http://127\.0\.0\.1:\d+)")
        {
        }

        public string BaseUrl => Ready.Groups[1].Value + "/";
    }
}
