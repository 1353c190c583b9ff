/*
 * Parses the manifest JSON, an array of BundleInfo entries, and answers dependency and
 * asset-to-bundle queries by linear search over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDevWare.Serialization;

public class Manifest
{
    public List<BundleInfo> bundles = new List<BundleInfo>();

    public Manifest(string data)
    {
		bundles = Json.Deserialize<List<BundleInfo>>(data);
    }

	public string[] GetAllDependencies (string name)
	{
		var info = bundles.FirstOrDefault(x => x.name == name);
		if (info != null)
		{
			return info.dependencies;
		}
		// Throws instead of returning empty, so callers fail on any name that is missing from the
		// manifest.
		throw new Exception("Bundle with name " + name + " not found");
	}

	public string[] GetBundlesByAssets(string[] assets)
	{
		// Case-sensitive substring match: a bundle is included when any of its asset paths
		// contains any requested string.
		return bundles.Where(x => assets.Any(z => x.assets.Any(a => a.IndexOf(z) >= 0)))
			.Select(x => x.name)
			.ToArray();
	}
}
