/*
 * Maps the running player platform to a short name used for asset bundles. Android, iOS, WebGL,
 * Windows and macOS players each get a name.
 */
using UnityEngine;

public static class AssetBundleUtils
{
    public static string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    static string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsPlayer:
                return "Win";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            default:
                // Every other platform, including the editor, returns null rather than a name.
                return null;
        }
    }
}
