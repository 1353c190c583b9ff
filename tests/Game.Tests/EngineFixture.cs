using System;
using System.IO;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Every test starts from an empty engine whose data folder is a fresh temporary one.
    public abstract class EngineTest : IDisposable
    {
        // The game data that ships with the main code, read once.
        protected static readonly Lazy<GameData> ShippedGameData = new Lazy<GameData>(() =>
        {
            using (var file = File.OpenRead(Path.Combine(Application.streamingAssetsPath, "gamedata.json")))
                return new GameData(file);
        });

        protected readonly string DataDir;

        protected EngineTest()
        {
            this.DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.DataDir);
            Environment.SetEnvironmentVariable("UNITY_DATA_DIR", this.DataDir);
            EngineLoop.Reset();
            EngineLoop.Initialize();
        }

        protected static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                EngineLoop.RunFrame(0.02f);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(this.DataDir, true); } catch (IOException) { }
        }
    }
}
