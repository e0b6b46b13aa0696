/*
 * Gives lazy access to one component of type T, reusing one found in the scene or else creating a
 * named GameObject that is registered with MonoBehaviourSingletons for later destruction.
 */
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(T)) as T;
			}

			if (m_instance == null)
			{
				m_instance = new GameObject().AddComponent(typeof(T)) as T;
				m_instance.name = typeof(T).ToString();

				MonoBehaviourSingletons.instances.Add(m_instance);
			}

			return m_instance;
		}
	}

	public void SetDirty()
	{
	}
}
