// Stand-in for UnityEngine.SceneManagement.Scene: a loaded scene, known by its build index.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly int m_BuildIndex;

		internal Scene(int buildIndex)
		{
			m_BuildIndex = buildIndex;
		}

		public int buildIndex
		{
			get { return m_BuildIndex; }
		}
	}
}
