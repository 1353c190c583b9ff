// Stand-in for the Unity engine: UnityEngine.Application, facts about the running player and its folders.
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static bool isEditor
        {
            // Always false in this stub, while Unity gives true when running inside the Editor.
            get { return false; }
        }

        public static string unityVersion
        {
            get { return "5.6.7f1"; }
        }

        public static string version
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;
                var v = assembly.GetName().Version;
                return v == null ? "0.0.0" : v.ToString(3);
            }
        }

        // The player stands in for the game's Android build, the platform its bundles and store are made for.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        internal static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MadDogsClient");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string persistentDataPath
        {
            get { return DataFolder; }
        }

        public static string temporaryCachePath
        {
            get { return Directory.CreateDirectory(Path.Combine(DataFolder, "Cache")).FullName; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static NetworkReachability internetReachability
        {
            // Never gives ReachableViaCarrierDataNetwork here, while Unity gives it on a mobile
            // data connection.
            get
            {
                // Any interface that is up counts, loopback included: the game's server may run on this machine.
                return NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up)
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !Equals(culture, CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                SystemLanguage language;
                return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address here, while Unity opens the URL.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void ExternalEval(string script)
        {
            // Only logs the script here, while Unity runs it in the hosting web page.
            Debug.Log("Application.ExternalEval: " + script);
        }

        public static void Quit()
        {
            EngineLoop.Quit();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }
}
