using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Garravia.CloudPrintAgent;

namespace CloudPrintAgent.Tests
{
    /// <summary>
    /// Runs the built print cloud server stand-in on the port of the test App.config and reads
    /// what it prints.
    /// </summary>
    public sealed class CloudServer : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public CloudServer()
        {
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            var server = Path.Combine(bin.FullName, "../../../../stubs/PrintCloudServer/bin", bin.Name, "net10.0/PrintCloudServer.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" http://localhost:8182/")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // Output events arrive on another thread while tests read Output, so both sides lock.
            // The null Data at end of stream adds an empty line.
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            WaitFor("Listening");
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        public PrintServiceHost StartAgent()
        {
            var agent = new PrintServiceHost();
            agent.Start();
            WaitFor("PrinterSurveyResponseMsg");
            return agent;
        }

        public void Type(string line) => _process.StandardInput.WriteLine(line);

        public Match WaitFor(string pattern)
        {
            for (var i = 0; i < 300; i++)
            {
                var match = Regex.Match(Output, pattern);
                if (match.Success) return match;
                Thread.Sleep(100);
            }

            throw new TimeoutException($"No \"{pattern}\" in:\n{Output}");
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
