// Part of the stand-in engine (no Unity counterpart): the files behind Resources.Load, read once and kept.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	internal static class Assets
	{
		private static readonly string[] s_Extensions = { ".prefab", ".json", ".csv", ".txt" };
		// Missing art and sound get a blank asset; so do the audio mixer and its groups, which hold only state here.
		private static readonly Type[] s_Placeholders = { typeof(Sprite), typeof(Texture2D), typeof(AudioClip), typeof(Audio.AudioMixer), typeof(Audio.AudioMixerGroup) };

		/// <summary>Files under Resources/ by lower-case path without extension (Unity's lookups ignore case).</summary>
		private static Dictionary<string, List<string>> s_Files;
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static Object Load(string path, Type type)
		{
			if (path == null)
			{
				return null;
			}
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			List<string> files;
			if (Files.TryGetValue(key, out files))
			{
				foreach (string file in files)
				{
					Object asset = LoadFile(file);
					if (asset != null && type.IsInstanceOfType(asset))
					{
						return asset;
					}
				}
			}
			// Unity's Resources.Load gives null for a path with no asset; here a missing sprite,
			// texture, clip, mixer or mixer group instead gets a blank asset of that type, made
			// once per type and path and then reused.
			if (Array.IndexOf(s_Placeholders, type) >= 0)
			{
				string placeholderKey = type.Name + ":" + key;
				Object placeholder;
				if (!s_Loaded.TryGetValue(placeholderKey, out placeholder))
				{
					placeholder = (Object)Activator.CreateInstance(type, true);
					placeholder.name = Path.GetFileName(path.Replace('\\', '/').Trim('/'));
					s_Loaded[placeholderKey] = placeholder;
				}
				return placeholder;
			}
			return null;
		}

		private static Dictionary<string, List<string>> Files
		{
			get
			{
				if (s_Files == null)
				{
					s_Files = new Dictionary<string, List<string>>();
					if (Directory.Exists(Root))
					{
						foreach (string file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
						{
							string extension = Path.GetExtension(file).ToLowerInvariant();
							if (Array.IndexOf(s_Extensions, extension) < 0)
							{
								continue;
							}
							string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
							string key = relative.Substring(0, relative.Length - extension.Length).ToLowerInvariant();
							List<string> list;
							if (!s_Files.TryGetValue(key, out list))
							{
								list = new List<string>();
								s_Files[key] = list;
							}
							list.Add(file);
							list.Sort((a, b) => Array.IndexOf(s_Extensions, Path.GetExtension(a).ToLowerInvariant()) - Array.IndexOf(s_Extensions, Path.GetExtension(b).ToLowerInvariant()));
						}
					}
				}
				return s_Files;
			}
		}

		private static Object LoadFile(string file)
		{
			Object asset;
			if (s_Loaded.TryGetValue(file, out asset))
			{
				return asset;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			if (Path.GetExtension(file).ToLowerInvariant() == ".prefab")
			{
				asset = PrefabLoader.Load(file, name, loaded => s_Loaded[file] = loaded);
			}
			else
			{
				asset = new TextAsset(name, File.ReadAllBytes(file));
			}
			s_Loaded[file] = asset;
			return asset;
		}

		internal static void Reset()
		{
			s_Files = null;
			s_Loaded.Clear();
		}
	}
}
