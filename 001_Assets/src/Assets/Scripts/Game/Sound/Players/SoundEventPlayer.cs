/*
 * Plays sound events by taking a pooled or new AudioSource for each audio source template and
 * tracking each playing source with its end time and group id. Each play first sweeps out expired
 * entries, then takes a new group id. For each template it loads a clip, cached by clip id unless
 * caching is off, and parents the source to a target transform. Sounds are stopped by sound event
 * id, by group or all at once, and any source that is still present goes back into a per-prefab
 * pool for reuse. Effective volume is the manager volume times this player's volume times the
 * template volume, and it is reapplied to live sources when the player volume changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Sound.Players;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Game.Sound.Players
{
    [ExecuteInEditMode]
    public class SoundEventPlayer : ISoundVolume
    {
        protected readonly SoundManager SoundManager;
        protected readonly float SettingsVolume;
        /// <summary>
        /// Every source currently counted as playing; an entry leaves it when stopped directly or
        /// once CheckFinishedSounds finds its TimeToEnd has passed.
        /// </summary>
        private readonly List<AudioSourceData> audioSources = new List<AudioSourceData>();
        /// <summary>
        /// Stopped AudioSources waiting for reuse, keyed by the prefab id of the template that
        /// created them, so a source is only reused for the same prefab.
        /// </summary>
        private readonly Dictionary<string, Stack<AudioSource>> audioSourcesPool = new Dictionary<string, Stack<AudioSource>>();
        /// <summary>
        /// Loaded clips keyed by clip id, filled on first use while IsCacheClipsEnable is true and
        /// emptied only by DropCache.
        /// </summary>
        private readonly Dictionary<string, AudioClip> clipCache = new Dictionary<string, AudioClip>();
        protected bool IsCacheClipsEnable = true;
        /// <summary>
        /// Last group id handed out; it starts at 0, so the first group is 1.
        /// </summary>
        private int gpid;
        private float volume;

        public SoundEventPlayer(SoundManager soundManager, float settingsVolume = 1)
        {
            if (soundManager == null) throw new ArgumentNullException("soundManager");
            SoundManager = soundManager;
            SettingsVolume = settingsVolume;

            // Both the live volume and BaseVolume start at the settings value; BaseVolume keeps it
            // while Volume can change later.
            volume = settingsVolume;
            BaseVolume = settingsVolume;
        }

        protected SoundData SoundData
        {
            get
            {
                return SoundManager.SoundData;
            }
        }

        protected Evrino.MadDogs.GameParameters.GameData GameData
        {
            get
            {
                return SoundManager.GameData;
            }
        }

        /// <summary>
        /// Pre-increments, so each call returns a new id one higher than the last, and
        /// CurrentGroupId then reports that same value.
        /// </summary>
        protected int GetNextGroupId()
        {
            return gpid = gpid + 1;
        }

        public int CurrentGroupId
        {
            get
            {
                return gpid;
            }
        }

        public float BaseVolume { get; private set; }
        public float Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // An unchanged value skips both the clamp and the pass over live sources; any
                // other value is clamped to 0..1 (1.4 becomes 1) and pushed to every playing
                // source.
                if (volume == value) return;
                volume = Mathf.Clamp01(value);
                UpdateVolumes();
            }
        }

        protected virtual void PlayShot(ISoundEvent soundEvent, Transform targetTransform)
        {
            PlayShot(soundEvent, targetTransform, Vector3.zero);
        }

        protected virtual void PlayShot(ISoundEvent soundEvent, Transform targetTransform, Vector3 position)
        {
            if (soundEvent == null) throw new ArgumentNullException("soundEvent");
            if (targetTransform == null) throw new ArgumentNullException("targetTransform");

            // Sweeping expired sounds first returns their sources to the pool, so this play can
            // reuse them.
            CheckFinishedSounds();

            // All sources of this event share one group id, so StopAndDestroy(int) can silence the
            // whole event at once.
            int group = GetNextGroupId();
            foreach (var audioSource in soundEvent.AudioSourcesList)
            {
                PlayAudioSource(audioSource, group, targetTransform, position);
            }
        }

        protected AudioSourceData PlayAudioSource(IAudioSource audioSourceTemplate, int group, Transform targetTransform, Vector3 position)
        {
            // A template with no clips, a prefab that cannot be instantiated or a clip that fails
            // to load yields a default AudioSourceData, and nothing is recorded.
            if (!audioSourceTemplate.Clips.Any()) return default(AudioSourceData);

            AudioSource audioSource = LoadAudioSource(audioSourceTemplate, targetTransform, position);
            if (audioSource == null) return default(AudioSourceData);

            var clip = LoadAudioClip(audioSourceTemplate);
            if (clip == null) return default(AudioSourceData);

            // The clip and loop flag are set before PlayDelayed, and a missing delay counts as 0
            // seconds; volume and pitch are set right after the play call.
            audioSource.clip = clip;
            audioSource.loop = audioSourceTemplate.IsLooped;
            audioSource.PlayDelayed(audioSourceTemplate.Delay ?? 0);
            audioSource.volume = GetVolume(audioSourceTemplate);
            audioSource.pitch = audioSourceTemplate.Pitch;

            AudioSourceData asd = GetAudioSourceData(audioSourceTemplate, audioSource, group);
            audioSources.Add(asd);
            return asd;
        }

        private AudioClip LoadAudioClip(IAudioSource audioSourceTemplate)
        {
            // One clip is picked per call, so repeated plays of a template can vary; the cache
            // stores each picked clip under its own id.
            var clipData = audioSourceTemplate.RandomClip;
            if (IsCacheClipsEnable)
            {
                if (!clipCache.ContainsKey(clipData.Id))
                {
                    // Load runs only for an id not yet cached, so each clip is loaded once until
                    // DropCache clears the cache.
                    clipCache.AddOrUpdate(clipData.Id, clipData.Load());
                }
                return clipCache[clipData.Id];
            }
            else
            {
                return clipData.Load();
            }
        }

        private AudioSource LoadAudioSource(IAudioSource audioSourceTemplate, Transform targetTransform, Vector3 position)
        {
            Stack<AudioSource> sources;
            AudioSource audioSource = null;
            if (audioSourcesPool.TryGetValue(audioSourceTemplate.Prefab.Id, out sources)
                && sources.Any())
            {
                audioSource = sources.Pop();
            }

            // The gameObject test also catches a pooled source whose Unity object was destroyed,
            // which compares equal to null, and replaces it with a new instance.
            if (audioSource == null || audioSource.gameObject == null)
            {
                var gameObject = audioSourceTemplate.Prefab.Instantiate();
                if (gameObject == null) return null;

                audioSource = gameObject.GetComponent<AudioSource>();
            }



            // Parenting to the target makes position a local offset, so the sound follows the
            // target as it moves.
            audioSource.transform.parent = targetTransform;
            audioSource.transform.localPosition = position;
            return audioSource;
        }

        private static AudioSourceData GetAudioSourceData(IAudioSource audioSourceTemplate, AudioSource audioSource, int group)
        {
            AudioSourceData asd;
            asd.AudioSource = audioSource;
            asd.IAudioSource = audioSourceTemplate;
            // Example: a 2.5 s clip with a 0.5 s delay is marked to end 3 s after now, measured in
            // DateTime ticks.
            asd.TimeToEnd = GetDestroyTime(audioSource) + TimeSpan.FromSeconds(audioSourceTemplate.Delay ?? 0).Ticks;
            asd.GroupId = group;
            return asd;
        }

        private static long GetDestroyTime(AudioSource audioSource)
        {
            // Looped sources get an end time 15 days ahead, so the expiry sweep effectively never
            // stops them and they need an explicit stop.
            if (audioSource.loop)
            {
                return DateTime.UtcNow.AddDays(15).Ticks;
            }
            else
            {
                // A 2.5 s clip started now ends in 2.5 s; the play delay is added by
                // GetAudioSourceData.
                return DateTime.UtcNow.AddSeconds(audioSource.clip.length).Ticks;
            }
        }

        protected void CheckFinishedSounds()
        {
            // ToList takes a snapshot because StopAndDestroy removes entries from audioSources
            // while this loop runs.
            foreach (var audioData in audioSources
                .Where(source => source.TimeToEnd < DateTime.UtcNow.Ticks)
                .ToList())
            {
                StopAndDestroy(audioData);
            }
        }

        protected virtual void StopAndDestroy(ISoundEvent soundEvent)
        {
            StopAndDestroy(soundEvent.Id);
        }

        public virtual void StopAndDestroy(string id)
        {
            var currentGroupsIds = audioSources
                .Where(source => source.IAudioSource.SoundEventId == id)
                .Select(s => s.GroupId)
                .ToList();

            // Group ids only grow, so the smallest one is the oldest still-tracked play of this
            // event; that play is the only one stopped, and an unknown id does nothing.
            if (currentGroupsIds.Any())
                StopAndDestroy(currentGroupsIds.Min());
        }

        public virtual void StopAndDestroyAll(string id)
        {
            var currentGroupsIds = audioSources
                .Where(source => source.IAudioSource.SoundEventId == id)
                .Select(s => s.GroupId)
                .ToList();

            if (!currentGroupsIds.Any())
                return;

            foreach (var id_ in currentGroupsIds)
            {
                StopAndDestroy(id_);

            }
        }

        public void StopAndDestroy(int groupId)
        {
            foreach (var audioData in audioSources
                .Where(source => source.GroupId == groupId)
                .ToList())
            {
                StopAndDestroy(audioData);
            }
        }

        /// <summary>
        /// Stops the source and pushes it onto the pool stack for its prefab id, creating the stack
        /// on first use; a null source is only removed from the list.
        /// </summary>
        private void StopAndDestroy(AudioSourceData audioData, bool removeFromList = true)
        {
            if (audioData.AudioSource != null)
            {
                audioData.AudioSource.Stop();
                if (!audioSourcesPool.ContainsKey(audioData.IAudioSource.Prefab.Id))
                {
                    audioSourcesPool.Add(audioData.IAudioSource.Prefab.Id, new Stack<AudioSource>());
                }
                audioSourcesPool[audioData.IAudioSource.Prefab.Id].Push(audioData.AudioSource);
            }
            // removeFromList is false only when the caller is looping over audioSources itself and
            // clears it afterward, because removing here would break that loop.
            if (removeFromList)
            {
                audioSources.Remove(audioData);
            }
        }

        protected float GetVolume(IAudioSource audioSource)
        {
            if (audioSource == null) throw new ArgumentNullException("audioSource");
            float volumeLocal = audioSource.Volume;
            // Example: a manager volume of 0.8, a player volume of 0.5 and a template volume of
            // 0.5 give 0.2.
            return SoundManager.Volume * volume * volumeLocal;
        }

        public void UpdateVolumes()
        {
            // Expired entries are dropped first, so volume is only written to sources that are
            // still tracked.
            CheckFinishedSounds();

            foreach (var audioSource in audioSources)
            {
                audioSource.AudioSource.volume = GetVolume(audioSource.IAudioSource);
            }
        }

        public void StopAndRemoveAudioClips()
        {
            SoundManager.Log.Info("Stop and remove audio clips in " + GetType().Name);
            foreach (var audioSource in audioSources)
            {
                StopAndDestroy(audioSource, false);
            }

            audioSources.Clear();
        }

        /// <summary>
        /// The base version does nothing; subclasses map an event name to their own kind of sound
        /// data.
        /// </summary>
        public virtual void Play(string eventName)
        {

        }

        /// <summary>
        /// Only drops the cache's references, so clips already assigned to sources stay set on
        /// them.
        /// </summary>
        public void DropCache()
        {
            clipCache.Clear();
        }
    }
}
