// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Switching it on an active object sends OnEnable or OnDisable to a MonoBehaviour.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set { Engine.SetEnabled(this, value); }
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject.activeInHierarchy; }
		}
	}
}
