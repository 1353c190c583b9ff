using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Game;

namespace Game.Tests.Battle
{
    // The game server's stand-in (stubs/GameServer, built with the solution) on 127.0.0.1 at a free port,
    // shared by the tests of one class and stopped after them.
    public sealed class GameServerFixture : IDisposable
    {
        private readonly Process process;

        public GameServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "Game.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
            if (!File.Exists(server)) throw new FileNotFoundException("Build the solution first: the game server is not at " + server + ".");
            this.process = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" --port " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            this.process.BeginOutputReadLine();

            var clock = Stopwatch.StartNew();
            while (!this.Accepts(port))
            {
                if (this.process.HasExited || clock.Elapsed > TimeSpan.FromSeconds(20)) throw new InvalidOperationException("The game server did not start.");
                Thread.Sleep(50);
            }

            this.Settings = new GameSettings
            {
                ServerName = "test",
                ServerAddress = "http://127.0.0.1:" + port + "/",
                ServerWebSocketAddress = "ws://127.0.0.1:" + port + "/ws/",
                CDNAddress = "http://127.0.0.1:" + port + "/cdn/"
            };
        }

        public GameSettings Settings { get; private set; }

        public void Dispose()
        {
            if (!this.process.HasExited) this.process.Kill(true);
            this.process.Dispose();
        }

        private bool Accepts(int port)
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
