/*
 * Pairs a bundle's name, URL and Hash128 with a field for the loaded AssetBundle, which the
 * constructor leaves null.
 */
using UnityEngine;

public class AssetBundleRef
{
    public string name;
    public AssetBundle assetBundle;
    public Hash128 bundleHash;
    public string url;
    public AssetBundleRef(string strUrlIn, Hash128 bundleHash, string name)
    {
        url = strUrlIn;
        this.bundleHash = bundleHash;
        this.name = name;
    }
}
