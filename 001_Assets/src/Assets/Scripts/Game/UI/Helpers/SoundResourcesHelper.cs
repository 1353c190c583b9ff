/*
 * Loads sound-related assets from asset bundles by relative path. Load adds the "Assets/" prefix
 * and a file extension chosen from the requested type. When nothing is found, it logs an error
 * under the SoundManager logger and still returns the null result to the caller.
 */
using System;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Scripts.Game.UI.Helpers
{
    public static class SoundResourcesHelper
    {
        public static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(SoundManager));

        /// <summary>
        /// Loads an object from asset bundles by the specified path (with the file extension added)
        /// </summary>
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            // For example, Load<AudioClip>("Sounds/Shot") looks up "Assets/Sounds/Shot.wav", and
            // Load<GameObject> on the same path looks up "Assets/Sounds/Shot.prefab".
            path = "Assets/" + path + GetExtension<T>();
            T loadedObject = AssetBundlesManager.LoadAsset<T>(path);
            if (loadedObject == null)
                Log.Error("Can't find <color=brown>" + typeof(T).Name + "</color> by path: <color=brown>" + path + "</color>");

            return loadedObject;
        }

        /// <summary>
        /// GameObject and AudioSource both map to the prefab extension, since an AudioSource asset
        /// is loaded from a prefab.
        /// </summary>
        private static string GetExtension<T>()
        {
            if (typeof(T) == typeof(AudioClip))
                return ".wav";
            
            if (typeof(T) == typeof(GameObject))
                return ".prefab";
            
            if (typeof(T) == typeof(AudioSource))
                return ".prefab";
            
            if (typeof(T) == typeof(AudioMixer))
                return ".mixer";
            
            // Any other type throws here, before any bundle lookup happens.
            throw new ArgumentOutOfRangeException(string.Format("can't find filename extentions for this type: {0}", typeof(T)));
        }
    }
}
