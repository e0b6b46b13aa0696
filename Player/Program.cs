// The host program: sets up the stand-in engine as the device would, makes scene 0 and plays it on the console.
using System;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		/// <summary>The objects Unity's scene 0 held, each a prefab of that name under Resources/.</summary>
		public static readonly string[] Scene0Prefabs = { "GameManager", "LocalizationManager", "SpriteManager", "AudioManager", "Main Camera", "EventSystem" };

		/// <summary>Options: --platform NAME (a RuntimePlatform, default Android), --data DIR (the saves' folder).</summary>
		public static int Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--platform":
						Host.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1], true);
						break;
					case "--data":
						Host.persistentDataPath = args[i + 1];
						break;
					default:
						Console.Error.WriteLine("usage: Player [--platform NAME] [--data DIR]");
						return 2;
				}
			}
			if (args.Length % 2 != 0)
			{
				Console.Error.WriteLine("usage: Player [--platform NAME] [--data DIR]");
				return 2;
			}
			RegisterScene0();
			Host.LoadScene(0);
			Host.RunConsole(Console.In);
			return 0;
		}

		/// <summary>Registers scene 0 with the engine, so that the host and SceneManager.LoadScene(0) make it.</summary>
		public static void RegisterScene0()
		{
			Host.RegisterScene(0, BuildScene0);
		}

		/// <summary>Makes scene 0's objects from their prefabs, named as in the scene (no "(Clone)").</summary>
		public static void BuildScene0()
		{
			foreach (string name in Scene0Prefabs)
			{
				GameObject prefab = Resources.Load<GameObject>(name);
				if (prefab == null)
				{
					Debug.LogError("Scene 0: no prefab " + name + " in Resources");
					continue;
				}
				UnityEngine.Object.Instantiate(prefab).name = name;
			}
		}
	}
}
