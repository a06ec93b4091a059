using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>The game server stand-in, started on a free loopback port for one test.</summary>
    public sealed class GameServer : IDisposable
    {
        Process process;
        readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

        int marks;

        /// <summary>
        /// What the server printed so far: a line per request with its body and answer. The lines
        /// reach this reader late, so a request of its own marks the end: the server answers one at
        /// a time, in order.
        /// </summary>
        public string Log
        {
            get
            {
                const string mark = "HEAD /hp/static/blank.png";
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    client.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Head, Url + "hp/static/blank.png"));
                }
                marks++;
                for (int i = 0; i < 200; i++)
                {
                    lock (log)
                    {
                        string text = log.ToString();
                        if (text.Split(mark).Length > marks) return text;
                    }
                    Thread.Sleep(25);
                }
                throw new TimeoutException("the server's log did not arrive");
            }
        }

        public string Url { get; }

        public GameServer()
        {
            // A free port may be taken again before the server binds it: then the server exits
            // and another port is tried. Ready is the server's own "listening" line.
            for (int attempt = 0; attempt < 5; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Server.dll") + "\" " + Url)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                process = Process.Start(start);
                process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                for (int i = 0; i < 400 && !process.HasExited; i++)
                {
                    lock (log)
                    {
                        if (log.ToString().Contains("listening on")) return;
                    }
                    Thread.Sleep(25);
                }
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
            }
            throw new InvalidOperationException("the server did not start");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
