using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace KGdTiaccBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server with mono on a free loopback port, and keeps what it
    /// prints.
    /// </summary>
    public class AppServerFixture : IDisposable
    {
        public readonly string Port;
        private readonly StringBuilder output = new StringBuilder();
        private Process server;

        public AppServerFixture()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        private void Start()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "AppServer", "bin", "Debug", "net48", "AppServer.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(exe);
            start.ArgumentList.Add(Port);
            server = Process.Start(start);
            StreamReader reader = server.StandardOutput;
            reader.ReadLine(); // the line that says it listens
            Task.Run(() => { string line; while ((line = reader.ReadLine()) != null) lock (output) output.AppendLine(line); });
        }

        /// <summary>Drops every connection, as a server restart does.</summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        /// <summary>Waits up to five seconds for the server to print the line.</summary>
        public bool Printed(string line)
        {
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
                lock (output) if (output.ToString().Contains(line)) return true;
            return false;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
