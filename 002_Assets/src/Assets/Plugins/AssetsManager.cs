using System;
using System.IO;
using UnityEngine;

namespace Assets.Plugins
{
    public static class AssetsManager
    {
        private const string SettingsFileName = "settings.json";

        public static string MapSettingFile()
        {
            var path = Path.Combine(Application.streamingAssetsPath, SettingsFileName);
            // WWW reads URLs: a plain file path becomes a file: URL, a path that already is a URL stays as it is.
            return path.Contains("://") ? path : new Uri(path).AbsoluteUri;
        }
    }
}
