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
        readonly Process process;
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
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Server.dll") + "\" " + Url)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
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
