// Stand-in for UnityEngine.Resources: loads assets from the folder Resources/ beside the game's assembly.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A path is relative to Resources/ and has no extension, as in Unity: .prefab files load as
	/// prefabs (GameObjects outside the world), .json, .csv and .txt files as TextAssets. A typed
	/// load of a Sprite, Texture2D or AudioClip with no file gives a blank one named after the
	/// path's last part; any other load with no file gives null.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Load(path, systemTypeInstance);
		}
	}
}
