// Stand-in for the game's server: the start. Listens on http://127.0.0.1:5080 unless --port N or --urls say otherwise;
// --mode <ServerMode> and --gamedata <path> are optional. Its standard input is the operator's console (Operator).
using System;
using System.IO;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server;
            var app = Build(args, out server);
            new Operator(server).Start(Console.In);
            app.Run();
        }

        public static WebApplication Build(string[] args, out Server server)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:" + (Argument(args, "--port") ?? "5080"));
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            var gameDataPath = Argument(args, "--gamedata") ?? FindGameData();
            var gameDataFile = File.ReadAllBytes(gameDataPath);
            var gameData = new GameData(new MemoryStream(gameDataFile), GameData.Format.Flat);
            var mode = Argument(args, "--mode");
            server = new Server(gameData, gameDataFile, mode == null ? ServerMode.Game : (ServerMode)Enum.Parse(typeof(ServerMode), mode, true));
            Console.WriteLine("Game data {0} from '{1}', server mode {2}.", gameData.Version, gameDataPath, server.Mode);

            var app = builder.Build();
            app.UseWebSockets();
            var hub = server.Hub;
            app.Use(next => context => context.WebSockets.IsWebSocketRequest ? hub.AcceptAsync(context) : next(context));

            var rest = new RestApi(server);
            app.MapGet("/api/server/status", rest.GetStatus);
            app.MapGet("/api/auth/validate", rest.ValidateAuthToken);
            app.MapMethods("/api/account", new[] { "POST", "PUT" }, rest.Register);
            app.MapPost("/api/auth/rsaauthenticate", rest.RsaAuthenticate);
            app.MapGet("/api/gameparameters/gamedata", rest.GetGameData);
            app.MapGet("/api/rating", rest.GetRatings);
            app.MapPost("/api/issuereport", rest.ReportIssue);
            app.MapGet("/cdn/{platform}/Bundles/{version}/{**file}", new Cdn(server).GetFile);
            return app;
        }

        private static string Argument(string[] args, string name)
        {
            var index = Array.IndexOf(args, name);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }

        private static string FindGameData()
        {
            var shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "gamedata.json");
            if (File.Exists(shipped)) return shipped;
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var directory = new DirectoryInfo(start); directory != null; directory = directory.Parent)
                {
                    var candidate = Path.Combine(directory.FullName, "001_Assets", "StreamingAssets", "gamedata.json");
                    if (File.Exists(candidate)) return candidate;
                }
            }
            throw new FileNotFoundException("001_Assets/StreamingAssets/gamedata.json is not found; pass --gamedata <path>.");
        }
    }
}
