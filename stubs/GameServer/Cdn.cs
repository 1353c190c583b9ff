// Stand-in for the game's server: the CDN of asset bundles. There is no art, so a bundle is its manifest entry: the
// bundles the client preloads (AssetsLoader.bundlesToLoad) hold nothing but the sounds that SoundData.json names (in
// "sounds/other"), and one bundle holds the map scene of every mission in the game data. A bundle file is the JSON of its entry, which the engine stand-in reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using GameDevWare.Serialization;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Cdn
    {
        private const string MapsBundle = "tacticalmaps";
        private readonly List<BundleInfo> bundles;

        public Cdn(Server server)
        {
            var maps = server.GameData.GetMissionTemplates(false)
                .Select(m => "Assets/TacticalMaps/" + m.Map.Id + ".unity")
                .Distinct()
                .ToArray();
            var sounds = JToken.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "SoundData.json")))
                .SelectTokens("$..Id").Select(id => (string)id).Where(id => id != null && id.StartsWith("Sounds/"))
                .Select(id => "Assets/" + id + (id.StartsWith("Sounds/Prefabs/") ? ".prefab" : ".wav"))
                .Distinct()
                .ToArray();
            this.bundles = AssetsLoader.bundlesToLoad.Select(name => Entry(name, name == "sounds/other" ? sounds : new string[0]))
                .Concat(new[] { Entry(MapsBundle, maps) })
                .ToList();
        }

        public Task GetFile(HttpContext context)
        {
            var file = (string)context.Request.RouteValues["file"];
            var platform = (string)context.Request.RouteValues["platform"];
            string body;
            if (file == platform + ".json")
                body = Json.SerializeToString(this.bundles, SerializationOptions.SuppressTypeInformation);
            else
            {
                var bundle = this.bundles.FirstOrDefault(b => b.name == file);
                if (bundle == null)
                {
                    context.Response.StatusCode = StatusCodes.Status404NotFound;
                    return Task.CompletedTask;
                }
                body = Json.SerializeToString(bundle, SerializationOptions.SuppressTypeInformation);
            }
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(body);
        }

        private static BundleInfo Entry(string name, string[] assets)
        {
            var content = name + "\n" + string.Join("\n", assets);
            byte[] hash;
            using (var md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(content));
            return new BundleInfo
            {
                name = name,
                hash = BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant(),
                assets = assets,
                dependencies = new string[0]
            };
        }
    }
}
