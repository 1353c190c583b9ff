// Stand-in for the Unity player: loads the boot scene (the GameObject carrying GameStarter with the
// objects its serialized fields name, and the AssetBundlesManager), then runs the engine's frame loop.
// The screen is printed as text whenever it changes; typed lines are the input device
// (click <path>, type <path> <text>, wait <frames>, quit). End of input quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        private static readonly string[] BootScene = { "AssetBundlesManager", "GameStarter" };

        public static int Main(string[] args)
        {
            Assembly.Load("Game");
            EngineLoop.Initialize();
            foreach (var name in BootScene)
            {
                var prefab = Resources.Load<GameObject>(name);
                GiveCanvases(prefab);
                EngineLoop.PlaceInScene(prefab);
                var sceneObject = UnityEngine.Object.Instantiate(prefab);
                sceneObject.name = name;
            }

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            var frameTime = TimeSpan.FromSeconds(1.0 / 30);
            var shown = string.Empty;
            var waitFrames = 0;
            var clock = Stopwatch.StartNew();
            while (!EngineLoop.QuitRequested)
            {
                var start = clock.Elapsed;
                EngineLoop.RunFrame();
                var screen = ScreenPrinter.Render();
                if (screen != shown)
                {
                    shown = screen;
                    Console.WriteLine("---- frame " + Time.frameCount);
                    Console.Write(screen);
                    Console.Out.Flush();
                }

                if (waitFrames > 0)
                    waitFrames--;
                else
                {
                    string line;
                    if (lines.TryTake(out line))
                    {
                        if (!TypedInput.Execute(line))
                            break;
                        waitFrames = TypedInput.WaitFrames;
                    }
                    else if (lines.IsCompleted)
                        break;
                }

                var rest = frameTime - (clock.Elapsed - start);
                if (rest > TimeSpan.Zero)
                    Thread.Sleep(rest);
            }

            if (!EngineLoop.QuitRequested)
                EngineLoop.Quit();
            return 0;
        }

        // In the scene every UI canvas of the game sits on an object with a Canvas and a GraphicRaycaster.
        private static void GiveCanvases(GameObject root)
        {
            foreach (var canvas in root.GetComponentsInChildren<UiCanvas>(true))
            {
                if (canvas.GetComponent<Canvas>() != null)
                    continue;
                canvas.gameObject.AddComponent<Canvas>();
                canvas.gameObject.AddComponent<GraphicRaycaster>();
            }
        }
    }
}
