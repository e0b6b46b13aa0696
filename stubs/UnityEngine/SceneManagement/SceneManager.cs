// Stand-in for UnityEngine.SceneManagement.SceneManager: loads the scenes the host registered (see Host.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>At the end of this frame the objects not kept by DontDestroyOnLoad go and the scene is made again.</summary>
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.RequestScene(sceneBuildIndex);
		}

		internal static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(scene, mode);
			}
		}

		internal static void Reset()
		{
			sceneLoaded = null;
		}
	}
}
