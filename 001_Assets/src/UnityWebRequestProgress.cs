/*
 * Combines the progress of a set of BundleLoaders into one fraction from 0 to 1. It offers a
 * coroutine that reports this fraction every frame until every loader is done, and Destroy
 * disposes the loaders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityWebRequestProgress
{
    private List<BundleLoader> loaders = new List<BundleLoader>();
    /// <summary>
    /// Starts at -1 so that Process reads Progress at least once, and that read recounts it.
    /// </summary>
    private int complete = -1;
    private float progress;

    public UnityWebRequestProgress(BundleLoader www = null)
    {
        if (www != null)
        {
            loaders.Add(www);
        }
    }

    public float Progress
    {
        get
        {
            // Recomputed on every read: a done loader counts 1 and any other loader counts its
            // download progress, floored at 0. For example, four loaders with two done and one at
            // 0.5 give 2.5 / 4 = 0.625.
            progress = 0;
            complete = 0;
            if (loaders.Count == 0)
            {
                // An empty set counts as finished and sets complete to 0.
                return 1;
            }
            foreach (var loader in loaders)
            {
                if (loader.isDone)
                {
                    progress++;
                    complete++;
                }
                else
                    progress += Mathf.Max(0, loader.progress);
            }
            return progress/loaders.Count;
        }
    }

    public IEnumerator Process(System.Action<float> func)
    {
        // Ends only once every loader is marked done; with no loaders it calls func once, with 1.
        while (complete < loaders.Count)
        {
            func(Progress);
            yield return null;
        }
    }

    public void Add(BundleLoader www)
    {
        if (www != null)
        {
            loaders.Add(www);
        }
    }

    public void AddRange(List<BundleLoader> wwws)
    {
        if (wwws != null)
        {
            loaders.AddRange(wwws);
        }
    }

    public void Destroy()
    {
        loaders.RemoveAll(x =>
                          {
                              x.Dispose();
                              return true;
                          });
        loaders = new List<BundleLoader>();
    }
}
