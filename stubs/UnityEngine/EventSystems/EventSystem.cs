// Stand-in for UnityEngine.EventSystems.EventSystem: the scene object that pointer events come through.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		/// <summary>The event system in use: the first one enabled, until it is disabled.</summary>
		public static EventSystem current { get; set; }

		private void OnEnable()
		{
			if (current == null)
			{
				current = this;
			}
		}

		private void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}
	}
}
