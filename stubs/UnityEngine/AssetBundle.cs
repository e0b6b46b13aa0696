// Stand-in for UnityEngine.AssetBundle: a named set of assets downloaded as one file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public string[] GetAllAssetNames()
		{
			return m_Assets.Keys.ToArray();
		}

		public Object LoadAsset(string name)
		{
			Object asset;
			return m_Assets.TryGetValue(name, out asset) ? asset : null;
		}

		/// <summary>The asset of that name when it is of the given type, else null.</summary>
		public Object LoadAsset(string name, Type type)
		{
			Object asset = LoadAsset(name);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
