/*
 * Starts the game server as a child `dotnet` process on a loopback port and waits until that port
 * accepts TCP connections. Every line the server prints is collected into Output, so tests can
 * check what the server logged. Address and Settings build every URL from Port, so a client
 * pointed at them reaches this process. OnPort lets a test pick a port first (for example one from
 * FreePort), run code against it while nothing listens, and start the server there later. Dispose
 * kills the whole process tree.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Game;

namespace Game.Tests
{
    // The game server's stand-in (stubs/GameServer, built with the solution) on 127.0.0.1 at a free port, its output
    // lines kept; shared by the tests of a class and stopped by Dispose.
    public sealed class ServerHost : IDisposable
    {
        private readonly Process process;

        /// <summary>
        /// Port 0 means "pick a free port" in the private constructor.
        /// </summary>
        public ServerHost() : this(0)
        {
        }

        private ServerHost(int port)
        {
            this.Port = port == 0 ? FreePort() : port;
            // The server's path comes from swapping the tests/Game.Tests segment of the test
            // output directory for stubs/GameServer, so both projects must share the same output
            // layout below those folders, e.g. .../tests/Game.Tests/bin/Debug/ becomes
            // .../stubs/GameServer/bin/Debug/.
            var server = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "Game.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
            if (!File.Exists(server)) throw new FileNotFoundException("Build the solution first: the game server is not at " + server + ".");
            this.process = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" --port " + this.Port) { UseShellExecute = false, RedirectStandardOutput = true });
            // A null Data marks the end of the stream, so only real lines are queued; the handler
            // runs on another thread, which is why Output is a concurrent queue.
            this.process.OutputDataReceived += (sender, line) => { if (line.Data != null) this.Output.Enqueue(line.Data); };
            this.process.BeginOutputReadLine();

            var clock = Stopwatch.StartNew();
            // Polls every 20 ms until a connection succeeds; it gives up once the process has
            // exited (for instance if it could not bind the port) or after 20 seconds.
            while (!Accepts(this.Port))
            {
                if (this.process.HasExited || clock.Elapsed > TimeSpan.FromSeconds(20)) throw new InvalidOperationException("The game server did not start.");
                Thread.Sleep(20);
            }
        }

        public int Port { get; private set; }

        public ConcurrentQueue<string> Output { get; } = new ConcurrentQueue<string>();

        public string Address
        {
            get { return "http://127.0.0.1:" + this.Port; }
        }

        public GameSettings Settings
        {
            get
            {
                return new GameSettings
                {
                    ServerName = "test",
                    ServerAddress = this.Address + "/",
                    ServerWebSocketAddress = "ws://127.0.0.1:" + this.Port + "/ws/",
                    CDNAddress = this.Address + "/cdn/"
                };
            }
        }

        public static ServerHost OnPort(int port)
        {
            return new ServerHost(port);
        }

        /// <summary>
        /// Binding to port 0 makes the operating system choose an unused port, which is released
        /// again at once; nothing reserves it until a server binds it.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill(true) also ends the processes started under the `dotnet` host, not only the
            // host itself.
            if (!this.process.HasExited) this.process.Kill(true);
            this.process.Dispose();
        }

        /// <summary>
        /// True when a TCP connect to the loopback port succeeds; the probe connection is closed
        /// right away by the using block.
        /// </summary>
        private static bool Accepts(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
