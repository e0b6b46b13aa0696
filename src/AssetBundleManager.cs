/*
 * Resolves game assets by name, preferring content from downloaded asset bundles and falling back
 * to the Resources folder. UpdateAssets rebuilds two lowercase lookup tables from every bundle
 * DownloadManager reports as loaded. One maps image, prefab and audio names to bundle names, the
 * other does the same for JSON and CSV configs, and each bundle's hash is recorded alongside.
 * Initialize compares those hashes with the loaded bundles to decide whether a rebuild is needed,
 * then marks the manager initialized. GetResource, GetConfig and the static Load and Instantiate
 * helpers consult the tables, and successful loads go into a path-keyed cache that ResourcesLoad
 * checks first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;

public class AssetBundleManager : MonoBehaviourSingleton<AssetBundleManager>
{
    /// <summary>
    /// ResourcesLoad tries this folder plus the bare file name before the caller's full path, so a
    /// copy here shadows one stored elsewhere.
    /// </summary>
    public const string PATH_INTRO = "intro/";

    //////////////////////////////////////////////////////////////////////////
    // global events

    public static event System.Action OnAssetsUpdated;

    //////////////////////////////////////////////////////////////////////////
    // private fields

    private bool m_initialized = false;
    private bool m_initializing = false;
    private bool m_dataDownloaded = false;
    private bool m_backgroundDLCComplete = false;

    // Asset lookup table (filename, bundle name)
    private Dictionary<string, string> assetManifest = new Dictionary<string, string>();

    // Config lookup table (filename, bundle name)
    private Dictionary<string, string> rawConfigs = new Dictionary<string, string>();

    //store loaded bundles and versions;
    Dictionary<string, Hash128> m_loadedBundleVersions = new Dictionary<string, Hash128>();

    /// <summary>
    /// Set from the EnableAssetBundles setting in Initialize; when false, GetResource skips
    /// bundles, though GetConfig still reads them.
    /// </summary>
    bool m_useBundles = true;
    /// <summary>
    /// Keyed by the caller's path exactly as given and not by type, so a later typed load of the
    /// same path returns whatever was cached first. Failed loads are not stored, so a missing asset
    /// is searched for again on every call.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> m_resourceCache = new Dictionary<string, UnityEngine.Object>();

    //////////////////////////////////////////////////////////////////////////
    // public fields

    public bool initialized
    {
        get { return m_initialized; }
    }

    public bool initializing
    {
        get { return m_initializing; }
    }

    //////////////////////////////////////////////////////////////////////////
    // public methods

    private void Awake()
    {
        // Keeps the manager, its tables and its cache alive across scene loads.
        GameObject.DontDestroyOnLoad(gameObject);
    }

    public bool IsUniqueResource(string resource)
    {
        // The match is exact against lowercase names without extension, so callers must pass that
        // form.
        return assetManifest.ContainsKey(resource);
    }

    // update the database after bundles have been loaded
    public void UpdateAssets()
    {
        // With no loaded bundles nothing is cleared, so the previous tables, localization and
        // sprite data stay as they were.
        if (DownloadManager.instance.LoadedAssetBundles.Count > 0)
        {
            // Tables are rebuilt from scratch so that assets from bundles that are no longer
            // loaded drop out.
            assetManifest.Clear();
            rawConfigs.Clear();

            m_loadedBundleVersions.Clear();

            foreach (AssetBundleRef bundleRef in DownloadManager.instance.LoadedAssetBundles)
            {
                ParseBundleAssets(bundleRef.name, bundleRef.assetBundle.GetAllAssetNames());
                // Add throws if two loaded bundles report the same name.
                m_loadedBundleVersions.Add(bundleRef.name, bundleRef.bundleHash);
            }

            // Looked up only after the tables are rebuilt, so a Localization CSV in a bundle,
            // stored under the key localization, takes priority over the Resources copy.
            TextAsset textAsset = GetConfig("Localization");
            if (textAsset != null)
            {
                LocalizationManager.instance.LoadCSV(textAsset);
            }

            TextAsset spriteAsset = GetConfig("Sprites");
            if (spriteAsset != null)
            {
                SpriteManager.instance.UpdateCSV(spriteAsset);
            }

            // Raised after localization and sprite data are refreshed, so listeners see the new
            // text and sprite tables.
            if(OnAssetsUpdated != null)
            {
                OnAssetsUpdated();
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any loaded bundle is missing from the recorded versions or has a
    /// different hash; recorded bundles that are no longer loaded do not count, and an empty bundle
    /// list gives false.
    /// </summary>
    public bool IsAssetUpdateRequired()
    {
        bool needsUpdate = false;
        foreach (AssetBundleRef bundleRef in DownloadManager.instance.LoadedAssetBundles)
        {
            if (m_loadedBundleVersions.ContainsKey(bundleRef.name))
            {
                Hash128 currentHash = m_loadedBundleVersions[bundleRef.name];
                if (!bundleRef.bundleHash.Equals(currentHash))
                {
                    needsUpdate = true;
                    break;
                }
            }
            else
            {
                needsUpdate = true;
                break;
            }
        }

        return needsUpdate;
    }

    public IEnumerator PreInitialize()
    {
        // Builds the tables unconditionally, unlike Initialize, which rebuilds only on a version
        // change.
        UpdateAssets();

        yield return new WaitForEndOfFrame();
    }

    public IEnumerator Initialize()
    {
        m_useBundles = EnvironmentManager.instance.GetConfigValue("EnableAssetBundles").AsBool;

        // With bundles disabled the tables are left as they are and GetResource goes straight to
        // Resources.
        if (!m_useBundles)
        {
        }
        else if (IsAssetUpdateRequired())
        {
            UpdateAssets();
        }

        m_initializing = false;
        m_initialized = true;

        yield return new WaitForEndOfFrame();
    }
    
    // load a resource from the resources folder
    public Object ResourcesLoad(string path)
    {
        // A cache hit returns before any lookup, so an asset that GetResource first found in a
        // bundle is also what this returns for that path.
        if (m_resourceCache.ContainsKey(path))
        {
            return m_resourceCache[path];
        }
        // Example: path ui/icons/Star.png first tries intro/Star, then ui/icons/Star.png as given.
        Object resource = Resources.Load(PATH_INTRO + System.IO.Path.GetFileNameWithoutExtension(path));
        if (resource == null)
        {
            resource = Resources.Load(path);
        }
        if (resource != null)
        {
            m_resourceCache[path] = resource;
        }
        return resource;
    }

    // load a resource from the resources folder
    public Object ResourcesLoad(string path, Type typeReference)
    {
        // Same lookup order as the untyped overload; the type filters only the Resources.Load
        // calls, not the cache.
        if (m_resourceCache.ContainsKey(path))
        {
            return m_resourceCache[path];
        }
        Object resource = Resources.Load(PATH_INTRO + Path.GetFileNameWithoutExtension(path), typeReference);
        if (resource == null)
        {
            resource = Resources.Load(path, typeReference);
        }
        if (resource != null)
        {
            m_resourceCache[path] = resource;
        }
        return resource;
    }

    // Check and load from asset bundle, then resources if fail
    public Object GetResource(string path)
    {
        Object resource = null;
        if (resource == null)
        {
            // Only the lowercase file-name part of the path is used as the key, so Prefabs/Hero
            // becomes hero and folders play no part in bundle lookups.
            string resourceName = Path.GetFileName(path);
            resourceName = FormatAssetName(resourceName);

            string bundleName = string.Empty;
            if (assetManifest.ContainsKey(resourceName))
            {
                bundleName = assetManifest[resourceName];
            }

            // A bundle load needs the name in the table, bundles enabled and the bundle still held
            // by DownloadManager; otherwise control falls to ResourcesLoad.
            if (!bundleName.Equals(string.Empty) && resource == null && m_useBundles)
            {
                DownloadManager downloadManager = DownloadManager.instance;
                AssetBundleRef assetBundle = downloadManager.GetAssetbundleWithName(bundleName);
                if (assetBundle != null)
                {
                    resource = assetBundle.assetBundle.LoadAsset(resourceName);
                    if (resource != null)
                    {
                        // The cache is written here but not read before the bundle lookup, so a
                        // bundle asset is loaded from its bundle on every call.
                        m_resourceCache[path] = resource;
                    }
                }
            }
        }

        if (resource == null)
        {
            // Reached when the name is unknown, bundles are off, the bundle is gone or LoadAsset
            // found nothing.
            resource = ResourcesLoad(path);
        }

        return resource;
    }

    // Check and load from asset bundle, then resources if fail
    public Object GetResource(string path, Type typeReference)
    {
        Object resource = null;
        if (resource == null)
        {
            string resourceName = Path.GetFileName(path);
            resourceName = FormatAssetName(resourceName);

            string bundleName = string.Empty;
            if (assetManifest.ContainsKey(resourceName))
            {
                bundleName = assetManifest[resourceName];
            }

            if (!bundleName.Equals(string.Empty) && resource == null && m_useBundles)
            {
                DownloadManager downloadManager = DownloadManager.instance;
                AssetBundleRef assetBundle = downloadManager.GetAssetbundleWithName(bundleName);
                if (assetBundle != null)
                {
                    resource = assetBundle.assetBundle.LoadAsset(resourceName, typeReference);
                    if (resource != null)
                    {
                        m_resourceCache[path] = resource;
                    }
                }
            }
        }

        if (resource == null)
        {
            resource = ResourcesLoad(path, typeReference);
        }

        return resource;
    }

    /// <summary>
    /// Unlike GetResource this ignores the EnableAssetBundles setting and never caches a bundle
    /// result; only the Resources fallback is cached, through ResourcesLoad.
    /// </summary>
    public TextAsset GetConfig(string path)
    {
        TextAsset resource = null;

        if (resource == null)
        {
            string resourceName = Path.GetFileName(path);
            resourceName = FormatAssetName(resourceName);

            string bundleName = string.Empty;
            if (rawConfigs.ContainsKey(resourceName))
            {
                bundleName = rawConfigs[resourceName];
            }

            if (!bundleName.Equals(string.Empty))
            {
                DownloadManager downloadManager = DownloadManager.instance;
                AssetBundleRef assetBundle = downloadManager.GetAssetbundleWithName(bundleName);
                if (assetBundle != null)
                {
                    // The as cast yields null when the asset is not a TextAsset, which also sends
                    // control to the Resources fallback.
                    resource = assetBundle.assetBundle.LoadAsset(resourceName, typeof(TextAsset)) as TextAsset;
                }
            }
        }

        if (resource == null)
        {
            resource = ResourcesLoad(path, typeof(TextAsset)) as TextAsset;
        }

        return resource;
    }

    /// <summary>
    /// Merges a bundle's asset list into the tables without clearing them and without recording a
    /// hash, so if that bundle is among DownloadManager's loaded bundles, IsAssetUpdateRequired
    /// reports an update.
    /// </summary>
    public void NotifyBackgroundBundleDownloaded(string bundleName, string[] data)
    {
        ParseBundleAssets(bundleName, data);
    }

    public bool CanLoadAssetFromBundle(string assetName)
    {
        bool result = false;
        // Gives the same answer as IsUniqueResource by scanning every entry; the comparison is
        // case-sensitive against lowercase keys.
        foreach (KeyValuePair<string, string> kp in assetManifest)
        {
            if (kp.Key.Equals(assetName))
            {
                result = true;
            }
        }
        return result;
    }

    private void ParseBundleAssets(string bundleName, string[] data)
    {
        foreach (string assetPath in data)
        {
            string lowerCasePath = FormatAssetName(assetPath);
            // Extensions are matched with Contains on the file name, not on its ending, so a name
            // like a.json.bak also counts as a config; files of every other type are ignored.
            if (Path.GetFileName(lowerCasePath).Contains(".json") || Path.GetFileName(lowerCasePath).Contains(".csv"))
            {
                // Example: Assets/Data/Localization.csv gives key localization, the same key
                // GetConfig("Localization") produces after lowercasing.
                string filename = Path.GetFileNameWithoutExtension(lowerCasePath);
                if (!rawConfigs.ContainsKey(filename))
                {
                    rawConfigs.Add(filename, bundleName);
                }
                else
                {
                    rawConfigs[filename] = bundleName;
                }
            }
            else if (Path.GetFileName(lowerCasePath).Contains(".tga") ||
                Path.GetFileName(lowerCasePath).Contains(".png") ||
                Path.GetFileName(lowerCasePath).Contains(".jpg") ||
                Path.GetFileName(lowerCasePath).Contains(".prefab") || Path.GetFileName(lowerCasePath).Contains(".mp3"))
            {
                if (!assetManifest.ContainsKey(Path.GetFileNameWithoutExtension(lowerCasePath)))
                {
                    assetManifest.Add(Path.GetFileNameWithoutExtension(lowerCasePath), bundleName);
                }
            }
        }
    }

    private string FormatAssetName(string name)
    {
        // ToLower applies the current culture's casing rules, and a null name throws.
        return name.ToLower();
    }

    public static Object Load(string resourcePath, Type typeReference)
    {
        return AssetBundleManager.instance.GetResource(resourcePath, typeReference);
    }

    public static Object Load(string resourcePath)
    {
        return AssetBundleManager.instance.GetResource(resourcePath);
    }

    public static TextAsset LoadConfig(string key)
    {
        return AssetBundleManager.instance.GetConfig(key);
    }

    public static GameObject Instantiate(string resourcePath)
    {
        return Instantiate(resourcePath, Vector3.zero);
    }

    public static GameObject Instantiate(string resourcePath, Vector3 position)
    {
        GameObject resultGo = null;
        // Returns null when nothing is found or the asset is not a GameObject.
        GameObject go = Load(resourcePath) as GameObject;
        if (go != null)
        {
            // The copy gets no rotation and is renamed to the path's file name, replacing the name
            // Unity gives to copies.
            resultGo = GameObject.Instantiate(go, position, Quaternion.identity) as GameObject;
            resultGo.name = Path.GetFileName(resourcePath);
        }
        return resultGo;
    }
}
