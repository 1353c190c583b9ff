/*
 * Wraps one asset-bundle UnityWebRequest together with the bundle's name, URL and hash, and
 * exposes its status to the manager and the progress tracker. The request is built in the
 * constructor but goes out only when Send is called, and Dispose releases it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BundleLoader
{
    private UnityWebRequest www;
    public readonly string url;
    public readonly string hash;
    public readonly string name;

    public BundleLoader(string name, string url, string hash)
    {
        this.url = url;
        this.hash = hash;
        this.name = name;

        // Passing the hash lets Unity store the bundle in its disk cache by version and reuse it;
        // 0 means no CRC check.
        www = UnityWebRequest.GetAssetBundle(url, Hash128.Parse(hash), 0);
    }

    public AsyncOperation Send()
    {
        return www.Send();
    }

    /// <summary>
    /// Set by the manager, not by the request, including when a bundle is skipped without a
    /// download.
    /// </summary>
    public bool isDone { get; set; }

    public float progress
    {
        get { return www.downloadProgress; }
    }

    public bool isError
    {
        get { return www.isError; }
    }

    public string error
    {
        get { return www != null ? www.error : string.Empty; }
    }

    public long responseCode
    {
        get { return www.responseCode; }
    }

    public AssetBundle bundle
    {
        get { return ((DownloadHandlerAssetBundle) www.downloadHandler).assetBundle; }
    }

    public void Dispose()
    {
        if (www != null)
        {
            www.Dispose();
        }
    }
}
