/*
 * Loads server settings and game data at startup. GameSettingsLoader reads a JSON array of
 * GameSettings from the path AssetsManager maps. It replaces its single default entry with the
 * parsed list and picks one entry by server name according to BuildParameters.CodeOrigin.
 * GameSettings maps JSON keys onto server and CDN fields, and its static constructor turns off
 * chosen log sources before the type is first used. GameDataLoader starts downloading game data
 * through ServerApi as soon as it is built, parses the stream into GameData, sets a language and
 * raises a UI event; ReloadGameData repeats this with a fresh Promise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Assets.Plugins;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs;
using GameDevWare.Serialization;
using UnityEngine;
using GameParameters = Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game {
    public class GameDataLoader {
        public readonly Net.ServerApi ServerApi;

        /// <summary>
        /// Construction starts the download at once. GameData stays null until the coroutine has
        /// parsed the stream.
        /// </summary>
        public GameDataLoader(Net.ServerApi serverApi) {
            if (serverApi == null) throw new ArgumentNullException("serverApi");

            ServerApi = serverApi;
            Promise = new Coroutine<GameParameters.GameData>(LoadGameData());
        }

        public GameParameters.GameData GameData { get; private set; }
        public Promise<GameParameters.GameData> Promise { get; private set; }

        public void ReloadGameData() {
            // The current Promise is completed before it is replaced. Code that kept the old
            // Promise will not see reloaded data, which arrives only through the new Promise and
            // the GameData property.
            Promise.TrySetCompleted();
            Promise = new Coroutine<GameParameters.GameData>(LoadGameData());
        }

        private IEnumerable LoadGameData() {
            var downloadGameDataAsync = ServerApi.DownloadGameData();
            yield return downloadGameDataAsync;

            // The using block disposes the download stream once GameData has been built from it,
            // so GameData has to read everything it needs inside its constructor.
            using (var gameDataStream = downloadGameDataAsync.GetResult()) {
                GameData = new GameParameters.GameData(gameDataStream);
                var savedLanguage = Utils.LanguageHelper.GetSavedLanguage();
                // Falls back to en_US when the saved language is not among GameData's supported
                // languages, for example a saved value that the current data no longer lists.
                GameData.SetLanguage(!GameData.SupportedLanguages.Contains(savedLanguage)
                    ? GameParameters.GameData.Languages.en_US
                    : savedLanguage);
                // The UI event carries the load time in UTC and the data version. It is raised
                // before the final yield hands out GameData.
                UI.UiManager.RaiseUiEvent(new Events.UIGameDataLoadedEvent(DateTime.UtcNow, GameData.Version));
            }

            yield return GameData;
        }
    }

    [DataContract]
    public class GameSettings {
        /// <summary>
        /// Runs once, before the first use of GameSettings. Building a GameSettingsLoader triggers
        /// it, because that loader's field initializer creates a GameSettings. Log sources are
        /// disabled both by type and by channel name. Outside test builds, debug output is also off
        /// by default and the "SoundManager" name is turned off.
        /// </summary>
        static GameSettings() {
            UnityLogManager.Default.SetEnabled(typeof (CommandProcessor), false);
            UnityLogManager.Default.SetEnabled(typeof (Journal), false);
            UnityLogManager.Default.SetEnabled(typeof (SoundManager), false);
            UnityLogManager.Default.SetEnabled(typeof (UiCanvas), false);
            UnityLogManager.Default.SetEnabled("MessageChannel", false);
            UnityLogManager.Default.SetEnabled("WebSocketConnection", false);
            UnityLogManager.Default.SetEnabled("HttpClient", false);
            if (!BuildParameters.IsTestBuild) {
                UnityLogManager.Default.IsDebugEnabledByDefault = false;
                UnityLogManager.Default.SetEnabled("SoundManager", false);
            }
        }

        /// <summary>
        /// The DataMember names are the JSON keys read from the settings file.
        /// </summary>
        [DataMember(Name = "serverName")]
        public string ServerName { get; set; }

        [DataMember(Name = "serverAddress")]
        public string ServerAddress { get; set; }

        [DataMember(Name = "serverWebSocketAddress")]
        public string ServerWebSocketAddress { get; set; }

        [DataMember(Name = "cdnAddress")]
        public string CDNAddress { get; set; }

        [DataMember(Name = "bundlesVersion")]
        public string BundlesVersion { get; set; }

        /// <summary>
        /// Despite the name, no default is returned: a null or empty ServerAddress throws
        /// InvalidOperationException.
        /// </summary>
        public string GetServerAddressOrDefault() {
            var serverAddress = ServerAddress;

            if (string.IsNullOrEmpty(serverAddress))
                throw new InvalidOperationException("ServerAddress is not set.");

            return serverAddress;
        }

        public string GetServerWebSocketAddressOrDefault() {
            var serverWebSocketAddress = ServerWebSocketAddress;

            if (string.IsNullOrEmpty(serverWebSocketAddress))
                throw new InvalidOperationException("ServerWebSocketAddress is not set.");

            return serverWebSocketAddress;
        }
    }

    public class GameSettingsLoader {
        /// <summary>
        /// Starts with one GameSettings whose properties are all null, which serves as the result
        /// when the settings file cannot be read.
        /// </summary>
        private List<GameSettings> settings = new List<GameSettings> { new GameSettings() };
        private readonly static ILog Log = UnityLogManager.Default.GetLogger(typeof (GameSettings));

        public List<GameSettings> Settings {
            get {
                return settings;
            }
        }

        public Coroutine<GameSettings> LoadDefault() {
            return new Coroutine<GameSettings>(this.LoadDefaultAsync());
        }

        public IEnumerable LoadDefaultAsync() {
            var settingsFilePath = AssetsManager.MapSettingFile();
            var www = new WWW(settingsFilePath);
            // Yields once per frame step until the WWW request finishes.
            while (!www.isDone) {
                yield return null;
            }
            if (!string.IsNullOrEmpty(www.error)) {
                Log.Error(string.Format("Failed to read settings from '{0}'({1}). Using default settings.",
                    settingsFilePath, www.error));
                // On a read error the list still holds only the initial default entry, and that
                // entry is yielded as the result.
                yield return settings.First();
                yield break;
            }
            var settingsBytes = www.bytes;
            var memoryStream = new MemoryStream(settingsBytes, 0, settingsBytes.Length, false);
            // Parsing replaces the whole list and drops the default entry. The MemoryStream over
            // the downloaded bytes is read-only.
            settings = ((GameSettings[])Json.Deserialize(typeof(GameSettings[]), memoryStream)).ToList();
            Log.Info(string.Format("Servers is '{0}', count is {1}.",
                string.Join(",", settings.Select(s => s.ServerName).ToArray()), settings.Count));

            // Picks the entry whose ServerName matches the branch in CodeOrigin, so
            // "refs/heads/master" selects "production". First throws InvalidOperationException
            // when no entry has that name, and the final fallback throws on an empty array.
            if (BuildParameters.CodeOrigin == "refs/heads/test") {
                yield return settings.First(s => s.ServerName == "test");
            } else if (BuildParameters.CodeOrigin == "refs/heads/releaseCandidate") {
                yield return settings.First(s => s.ServerName == "preproduction");
            }else if (BuildParameters.CodeOrigin == "refs/heads/development") {
                yield return settings.First(s => s.ServerName == "linux_1");
            } else if (BuildParameters.CodeOrigin == "refs/heads/master") {
                yield return settings.First(s => s.ServerName == "production");
            } else {
                yield return settings.First();
            }
        }
    }
}
