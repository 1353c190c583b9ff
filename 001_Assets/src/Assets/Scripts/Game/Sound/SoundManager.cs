/*
 * Owns game audio. On construction it finds or creates a persistent audio listener, loads the
 * sound data file from streaming assets, and registers one player per sound category, keyed by its
 * concrete type. The last constructed instance becomes the static current one that the static
 * members use. If the file fails to load, the manager has no sound data or players, and IsReady
 * and the null checks keep playback calls silent. Screen changes drive the ambient sound and
 * restart the city music when it is not already playing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Game.Tactical;
using Game.Tactical.View;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Game.Sound
{
    public class SoundManager
    {
        public static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(SoundManager));

        private const string DataFileName = "SoundData.json";

        private static SoundManager current;

        private readonly UiManager uiManager;
        private readonly AudioListenerController listener;
        private readonly Dictionary<Type, SoundEventPlayer> players = new Dictionary<Type, SoundEventPlayer>();

        public SoundManager(UiManager uiManager)
        {
            if (uiManager == null) throw new ArgumentNullException("uiManager");

            this.uiManager = uiManager;
            this.Volume = 1f;
            // An existing controller in the scene is reused, so only one listener object is made.
            this.listener = Object.FindObjectOfType<AudioListenerController>() ?? CreateListener();
            // Set before loading, so even after a failed load this instance stays current and
            // IsReady reports false.
            current = this;

            var path = Path.Combine(Application.streamingAssetsPath, DataFileName);
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    this.SoundData = new SoundData(stream);
                }
            }
            catch (IOException e)
            {
                // Only IO failures such as a missing file are caught; data errors such as
                // InvalidDataException leave the constructor. Returning early leaves the players
                // empty and the listener uninitialized.
                Log.Error("Sound data is not loaded from " + path + ", the game stays silent.", e);
                return;
            }

            this.AddPlayer(new UiSoundPlayer(this));
            this.AddPlayer(new MusicPlayer(this));
            this.AddPlayer(new AmbientPlayer(this));
            this.AddPlayer(new AnimationSoundPlayer(this));
            this.AddPlayer(new WeaponShotSoundPlayer(this));
            this.AddPlayer(new HitsSoundPlayer(this));
            this.AddPlayer(new SpeechSoundPlayer(this));
            this.listener.Initialize(this);
        }

        public static bool IsReady
        {
            get { return current != null && current.SoundData != null; }
        }

        public static Transform UiSoundContainer
        {
            get { return current == null ? null : current.listener.AudioSourcesContainer.transform; }
        }

        public SoundData SoundData { get; private set; }

        public GameData GameData
        {
            get { return this.uiManager.StrategyGameInstance.GameData; }
        }

        public float Volume { get; private set; }

        public static T GetPlayer<T>() where T : SoundEventPlayer
        {
            if (!IsReady) throw new InvalidOperationException("The sound manager has no sound data.");
            // The dictionary is keyed by exact runtime type, so asking for a base class or
            // subclass of a registered player throws KeyNotFoundException.
            return (T)current.players[typeof(T)];
        }

        public static void PlayUiSound(UiSound sound)
        {
            if (IsReady)
            {
                GetPlayer<UiSoundPlayer>().Play(sound);
            }
        }

        public void SetDefalutVolume(float volume)
        {
            // Sets Unity's global listener volume clamped to the range 0 to 1, so 1.4 becomes 1;
            // the Volume property is not changed.
            AudioListener.volume = Mathf.Clamp01(volume);
        }

        public void ScreenChanged(UiScreen screen)
        {
            if (this.SoundData != null)
            {
                GetPlayer<AmbientPlayer>().Play(screen);
                // The city plays its music; a result screen's own music ends, so the city map starts it again.
                if (screen == UiScreen.UiCityMap && !this.IsPlaying(SoundMusic.CityMusic))
                {
                    Log.Info("Play Music: " + SoundMusic.CityMusic);
                    GetPlayer<MusicPlayer>().Play(SoundMusic.CityMusic.ToString());
                }
            }
        }

        private bool IsPlaying(SoundMusic music)
        {
            // Loads every clip of the music event's sources and checks whether any playing
            // AudioSource under the container holds one of them; GetMusic throws if the music id
            // is absent.
            var clips = this.SoundData.GetMusic(music.ToString()).AudioSourcesList.SelectMany(s => s.Clips).Select(c => c.Load()).ToList();
            return this.listener.AudioSourcesContainer.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && clips.Contains(s.clip));
        }

        public void RegisterCameraController(CameraController cameraController, MissionTemplate mission)
        {
            Log.Info("Audio listener follows the battle camera" + (mission == null ? string.Empty : " of mission " + mission.Id));
            this.listener.SetCameraController(cameraController);
        }

        public void DropCameraController()
        {
            this.listener.DropCameraController();
        }

        public void DropCache()
        {
            foreach (var player in this.players.Values)
            {
                player.DropCache();
            }
        }

        private static AudioListenerController CreateListener()
        {
            var listenerObject = new GameObject("AudioListener");
            // The listener survives scene loads, and its child AudioSources object is the
            // container that UiSoundContainer and IsPlaying look into.
            Object.DontDestroyOnLoad(listenerObject);
            var controller = listenerObject.AddComponent<AudioListenerController>();
            controller.AudioSourcesContainer = new GameObject("AudioSources");
            controller.AudioSourcesContainer.transform.SetParent(listenerObject.transform, false);
            return controller;
        }

        private void AddPlayer(SoundEventPlayer player)
        {
            // Add throws if a second player of the same type is registered.
            this.players.Add(player.GetType(), player);
        }
    }
}
