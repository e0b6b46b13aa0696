// Stand-in for UnityEngine.GameObject: a named object in the hierarchy that holds components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		/// <summary>True for a prefab's objects: templates outside the world that get no messages.</summary>
		internal bool m_IsTemplate;
		internal bool m_DontDestroyOnLoad;
		internal string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			Engine.CreateTransform(this, typeof(Transform));
			Engine.AddToWorld(this);
		}

		/// <summary>An object outside the world (a prefab's or a clone's, before it is placed).</summary>
		internal GameObject(string name, Type transformType)
		{
			m_Name = name;
			m_IsTemplate = true;
			Engine.CreateTransform(this, transformType);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored here, even a tag that is not defined; Unity throws a
			// UnityException when the tag is not defined in the tag manager.
			set { m_Tag = value; }
		}

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>Depth first from this object; without includeInactive only objects active in the hierarchy count.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_Components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectInChildren(child.m_GameObject, includeInactive, found);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (t.m_GameObject.activeInHierarchy)
				{
					T found = t.m_GameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		/// <summary>An active object by name, or by a path of names from a root ("Canvas/Panel").</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.WorldObjects())
			{
				if (go.activeInHierarchy && Engine.PathEndsWith(go, parts, name.StartsWith("/") || parts.Length > 1))
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.WorldObjects())
			{
				if (go.activeInHierarchy && go.m_Tag == tag)
				{
					return go;
				}
			}
			return null;
		}
	}
}
