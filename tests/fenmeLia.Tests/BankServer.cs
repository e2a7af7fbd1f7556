using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace fenmeLia.Tests
{
    /// <summary>
    /// Starts the built bank service stand-in (stubs/BankService) with dotnet on a free loopback
    /// port, waits for its ready line and stops it on dispose. BaseUrl ends with '/', as the
    /// plug-in's LoginSettings.Connection does.
    /// </summary>
    public sealed class BankServer : IDisposable
    {
        private readonly System.Diagnostics.Process _process;
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim();

        public string BaseUrl { get; }

        public BankServer()
        {
            var dll = FindDll();
            var port = FreePort();
            _process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            var output = new System.Text.StringBuilder();
            DataReceivedEventHandler onLine = (s, e) =>
            {
                if (e.Data == null) return;
                lock (output) output.AppendLine(e.Data);
                if (e.Data.StartsWith("BANKSERVICE listening on")) _ready.Set();
            };
            _process.OutputDataReceived += onLine;
            _process.ErrorDataReceived += onLine;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            if (!_ready.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                lock (output) throw new InvalidOperationException("BankService did not start:\n" + output);
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The repository root is the folder holding the solution above the test's output folder.
        private static string FindDll()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && dir.GetFiles("fenmeLia.sln*").Length == 0)
                dir = dir.Parent;
            if (dir == null) throw new FileNotFoundException("fenmeLia.sln(x) not found above " + AppDomain.CurrentDomain.BaseDirectory);
            foreach (var configuration in new[] { "Debug", "Release" })
            {
                var dll = Path.Combine(dir.FullName, "stubs", "BankService", "bin", configuration, "net10.0", "BankService.dll");
                if (File.Exists(dll)) return dll;
            }
            throw new FileNotFoundException("BankService.dll is not built; run dotnet build first.");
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
        }
    }
}
