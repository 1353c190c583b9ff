/// <summary>
/// One manifest entry, filled from JSON: a bundle's name, hash, asset paths and dependency names.
/// </summary>
[System.Serializable]
public class BundleInfo
{
	public string name;
    public string hash;
    public string[] assets;
	public string[] dependencies;
}
