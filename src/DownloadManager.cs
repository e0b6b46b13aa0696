using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the asset bundles loaded for AssetBundleManager. This build downloads no bundles, so the
/// list stays empty and every asset and config comes from Resources.
/// </summary>
public class DownloadManager : MonoBehaviourSingleton<DownloadManager>
{
	private List<AssetBundleRef> m_loadedAssetBundles = new List<AssetBundleRef>();

	public List<AssetBundleRef> LoadedAssetBundles
	{
		get { return m_loadedAssetBundles; }
	}

	private void Awake()
	{
		// GameManager.HardRestart spares this instance, so it must also outlive the scene reload.
		GameObject.DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Runs before the game config is read; no bundles are cached on the device to load.
	/// </summary>
	public IEnumerator PreInitialize()
	{
		yield break;
	}

	/// <summary>
	/// Runs after the session is up; there is no content server to download from.
	/// </summary>
	public IEnumerator Initialize()
	{
		yield break;
	}

	/// <summary>
	/// Drops the loaded bundles before a hard restart, so the restarted game loads its content
	/// afresh.
	/// </summary>
	public IEnumerator Reset()
	{
		m_loadedAssetBundles.Clear();
		yield break;
	}

	/// <summary>
	/// Null when no bundle of that name is loaded.
	/// </summary>
	public AssetBundleRef GetAssetbundleWithName(string bundleName)
	{
		return m_loadedAssetBundles.Find(bundleRef => bundleRef.name == bundleName);
	}
}
