/*
 * Starts pyftpdlib through python3 on a free loopback port, serving a new temp folder with write
 * access, and waits until it accepts connections; Dispose stops it and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FTPSimple.Tests
{
    /// <summary>
    /// Debian's pyftpdlib on a free port of 127.0.0.1, user "user" with password "pass", writable,
    /// over a new temp folder (Root).
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "ftpsimple-ftp-" + Guid.NewGuid().ToString("N"));
        public int Port { get; }
        private readonly Process process;

        public FtpServer()
        {
            Directory.CreateDirectory(Root);
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {Port} -u user -P pass -d {Root} -w") { UseShellExecute = false });
            // Up to 100 tries 100 ms apart, about ten seconds, before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("pyftpdlib did not start");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
