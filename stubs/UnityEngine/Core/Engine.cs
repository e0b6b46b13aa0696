// Part of the stand-in engine (no Unity counterpart): the world of GameObjects, Unity's messages and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		private class PendingInvoke
		{
			public MonoBehaviour target;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		/// <summary>Every GameObject in the world, in the order made.</summary>
		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> s_DestroyLater = new List<Object>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		private static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		private static List<GameObject> s_DeferredActivation;
		private static int s_PendingScene = -1;
		internal static bool s_QuitRequested;
		internal static bool s_HasQuit;

		// ---- the world ----

		internal static void CreateTransform(GameObject go, Type transformType)
		{
			Transform t = (Transform)Activator.CreateInstance(transformType, true);
			t.m_GameObject = go;
			go.m_Transform = t;
			go.m_Components.Insert(0, t);
		}

		internal static void AddToWorld(GameObject go)
		{
			go.m_IsTemplate = false;
			s_Objects.Add(go);
			foreach (Component c in go.m_Components)
			{
				if (c is MonoBehaviour)
				{
					s_Behaviours.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				AddToWorld(child.m_GameObject);
			}
		}

		/// <summary>Puts a made-up object (a clone) into the world and wakes it if it is active.</summary>
		internal static void Place(GameObject root)
		{
			AddToWorld(root);
			if (s_DeferredActivation != null)
			{
				s_DeferredActivation.Add(root);
			}
			else if (root.activeInHierarchy)
			{
				Activate(root);
			}
		}

		internal static IEnumerable<GameObject> WorldObjects()
		{
			return s_Objects.ToArray();
		}

		/// <summary>The world's root objects, each followed by its children depth first in sibling order.</summary>
		internal static List<GameObject> HierarchyOrder()
		{
			List<GameObject> ordered = new List<GameObject>();
			foreach (GameObject go in s_Objects)
			{
				if (go.m_Transform.m_Parent == null)
				{
					AddDepthFirst(go, ordered);
				}
			}
			return ordered;
		}

		private static void AddDepthFirst(GameObject go, List<GameObject> ordered)
		{
			ordered.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				AddDepthFirst(child.m_GameObject, ordered);
			}
		}

		internal static string PathOf(GameObject go)
		{
			string path = go.m_Name;
			for (Transform t = go.m_Transform.m_Parent; t != null; t = t.m_Parent)
			{
				path = t.m_GameObject.m_Name + "/" + path;
			}
			return path;
		}

		/// <summary>True when the names up from go end with parts; fromRoot asks for the whole path.</summary>
		internal static bool PathEndsWith(GameObject go, string[] parts, bool fromRoot)
		{
			Transform t = go.m_Transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.m_GameObject.m_Name != parts[i])
				{
					return false;
				}
				t = t.m_Parent;
			}
			return !fromRoot || t == null;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					{
						yield return c;
					}
				}
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component type that can be added");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(go.m_Transform))
				{
					ReplaceTransform(go, type);
				}
				return go.m_Transform;
			}
			foreach (object attribute in type.GetCustomAttributes(true))
			{
				if (attribute is RequireComponent)
				{
					foreach (FieldInfo field in attribute.GetType().GetFields())
					{
						Type required = field.GetValue(attribute) as Type;
						if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
						{
							AddComponent(go, required);
						}
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = go;
			go.m_Components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && !go.m_IsTemplate)
			{
				s_Behaviours.Add(behaviour);
				if (go.activeInHierarchy && !IsDeferred(go))
				{
					Wake(behaviour);
				}
			}
			return component;
		}

		private static void ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_Transform;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_GameObject = go;
			t.m_Parent = old.m_Parent;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalEulerAngles = old.m_LocalEulerAngles;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Children.AddRange(old.m_Children);
			foreach (Transform child in t.m_Children)
			{
				child.m_Parent = t;
			}
			if (old.m_Parent != null)
			{
				old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
			}
			go.m_Components[go.m_Components.IndexOf(old)] = t;
			go.m_Transform = t;
			old.m_Destroyed = true;
		}

		private static bool IsDeferred(GameObject go)
		{
			return s_DeferredActivation != null && s_DeferredActivation.Contains(go.m_Transform.root.m_GameObject);
		}

		// ---- activation and messages ----

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_ActiveSelf == value)
			{
				return;
			}
			bool was = go.activeInHierarchy;
			go.m_ActiveSelf = value;
			ActiveChanged(go, was);
		}

		private static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (go.m_IsTemplate || go.m_Destroyed || was == now || IsDeferred(go))
			{
				return;
			}
			if (now)
			{
				Activate(go);
			}
			else
			{
				Deactivate(go);
			}
		}

		internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
		{
			if (parent == t.m_Parent)
			{
				return;
			}
			for (Transform p = parent; p != null; p = p.m_Parent)
			{
				if (p == t)
				{
					Debug.LogError("SetParent: a transform cannot be its own ancestor");
					return;
				}
			}
			bool was = t.m_GameObject.activeInHierarchy;
			Vector3 position = t.position;
			Vector3 scale = t.lossyScale;
			Attach(t, parent);
			// Only the world position and scale are kept. The local euler angles stay as they
			// were, so the world rotation changes with the new parent, whereas Unity's SetParent
			// with worldPositionStays also keeps the world rotation.
			if (worldPositionStays)
			{
				t.position = position;
				Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
				t.m_LocalScale = new Vector3(parentScale.x != 0f ? scale.x / parentScale.x : 0f, parentScale.y != 0f ? scale.y / parentScale.y : 0f, parentScale.z != 0f ? scale.z / parentScale.z : 0f);
			}
			ActiveChanged(t.m_GameObject, was);
		}

		/// <summary>Moves t under parent (null: to the roots) as its last child, sending nothing.</summary>
		internal static void Attach(Transform t, Transform parent)
		{
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
			}
			t.m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(t);
			}
			else if (!t.m_GameObject.m_IsTemplate)
			{
				// a new root goes to the end of the scene's root order
				s_Objects.Remove(t.m_GameObject);
				s_Objects.Add(t.m_GameObject);
			}
		}

		/// <summary>go has just become active in the hierarchy: Awake (the first time) and OnEnable, then the same below.</summary>
		private static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (!go.activeInHierarchy || go.m_Destroyed)
				{
					return;
				}
				if (behaviour != null && !behaviour.m_Destroyed)
				{
					Wake(behaviour);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy)
				{
					Activate(child.m_GameObject);
				}
			}
		}

		private static void Wake(MonoBehaviour behaviour)
		{
			if (!behaviour.m_Awoken)
			{
				behaviour.m_Awoken = true;
				Send(behaviour, "Awake");
			}
			if (behaviour.m_Enabled && !behaviour.m_OnEnableSent && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
			{
				behaviour.m_OnEnableSent = true;
				Send(behaviour, "OnEnable");
			}
		}

		/// <summary>go has just become inactive in the hierarchy: its coroutines stop and OnDisable is sent, then the same below.</summary>
		private static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null)
				{
					Coroutines.StopAll(behaviour);
					Disable(behaviour);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
				{
					Deactivate(child.m_GameObject);
				}
			}
		}

		private static void Disable(MonoBehaviour behaviour)
		{
			if (behaviour.m_OnEnableSent)
			{
				behaviour.m_OnEnableSent = false;
				Send(behaviour, "OnDisable");
			}
		}

		internal static void SetEnabled(Behaviour behaviour, bool value)
		{
			if (behaviour.m_Enabled == value)
			{
				return;
			}
			behaviour.m_Enabled = value;
			MonoBehaviour mono = behaviour as MonoBehaviour;
			if (mono == null || mono.m_GameObject == null || mono.m_GameObject.m_IsTemplate || !mono.m_Awoken || !mono.m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (value)
			{
				Wake(mono);
			}
			else
			{
				Disable(mono);
			}
		}

		/// <summary>The method of that name taking the given parameter types, declared by the type or a base type, public or not.</summary>
		internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + parameters.Length;
			MethodInfo method;
			if (s_Methods.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
				if (method != null)
				{
					break;
				}
			}
			s_Methods[key] = method;
			return method;
		}

		/// <summary>Sends a message; one that returns an IEnumerator runs as a coroutine, which is returned.</summary>
		internal static Coroutine Send(MonoBehaviour behaviour, string message, params object[] args)
		{
			Type[] types = new Type[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				types[i] = args[i].GetType();
			}
			MethodInfo method = FindMethod(behaviour.GetType(), message, types);
			if (method == null)
			{
				return null;
			}
			try
			{
				IEnumerator routine = method.Invoke(behaviour, args) as IEnumerator;
				if (routine != null)
				{
					// Any message whose method returns an IEnumerator starts a coroutine here,
					// Update and Awake included. Unity runs only some messages, such as Start, as
					// coroutines, and reports an error for an Update written as one.
					return Coroutines.Start(behaviour, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return null;
		}

		/// <summary>Sends a message to every enabled behaviour on an active object; returns the coroutines it started.</summary>
		internal static List<Coroutine> Broadcast(string message, params object[] args)
		{
			List<Coroutine> started = new List<Coroutine>();
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Destroyed && behaviour.m_Enabled && behaviour.m_GameObject.activeInHierarchy)
				{
					Coroutine c = Send(behaviour, message, args);
					if (c != null)
					{
						started.Add(c);
					}
				}
			}
			return started;
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
		{
			PendingInvoke invoke = new PendingInvoke();
			invoke.target = target;
			invoke.methodName = methodName;
			invoke.time = Time.time + time;
			invoke.repeatRate = repeatRate;
			s_Invokes.Add(invoke);
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName)
		{
			s_Invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke invoke in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(invoke) || Time.time < invoke.time)
				{
					continue;
				}
				if (invoke.target.m_Destroyed)
				{
					s_Invokes.Remove(invoke);
					continue;
				}
				if (invoke.repeatRate > 0f)
				{
					invoke.time += invoke.repeatRate;
				}
				else
				{
					s_Invokes.Remove(invoke);
				}
				MethodInfo method = FindMethod(invoke.target.GetType(), invoke.methodName, Type.EmptyTypes);
				if (method == null)
				{
					Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.methodName + " couldn't be called.");
					continue;
				}
				try
				{
					method.Invoke(invoke.target, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}

		// ---- destruction ----

		internal static void DestroyLater(Object obj)
		{
			if (obj != null && !s_DestroyLater.Contains(obj))
			{
				s_DestroyLater.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (!go.m_IsTemplate && go.activeInHierarchy)
				{
					Deactivate(go);
				}
				DestroyTree(go);
				if (go.m_Transform.m_Parent != null)
				{
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				}
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy its GameObject instead.");
			}
			else if (component != null)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					Coroutines.StopAll(behaviour);
					Disable(behaviour);
					if (behaviour.m_Awoken)
					{
						Send(behaviour, "OnDestroy");
					}
					Forget(behaviour);
				}
				component.m_GameObject.m_Components.Remove(component);
				component.m_Destroyed = true;
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null)
				{
					Coroutines.StopAll(behaviour);
					if (behaviour.m_Awoken && !go.m_IsTemplate)
					{
						Send(behaviour, "OnDestroy");
					}
					Forget(behaviour);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				DestroyTree(child.m_GameObject);
			}
			s_Objects.Remove(go);
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
			}
			go.m_Destroyed = true;
		}

		private static void Forget(MonoBehaviour behaviour)
		{
			Coroutines.StopAll(behaviour);
			s_Behaviours.Remove(behaviour);
			s_Invokes.RemoveAll(i => ReferenceEquals(i.target, behaviour));
		}

		// ---- scenes ----

		internal static void RegisterScene(int buildIndex, Action build)
		{
			s_Scenes[buildIndex] = build;
		}

		internal static void RequestScene(int buildIndex)
		{
			s_PendingScene = buildIndex;
		}

		/// <summary>
		/// Destroys every root object not kept by DontDestroyOnLoad, runs the scene's builder, then
		/// wakes what it made (all of it exists before the first Awake, as in a loaded scene).
		/// </summary>
		internal static void LoadScene(int buildIndex)
		{
			Action build;
			if (!s_Scenes.TryGetValue(buildIndex, out build))
			{
				Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded: no such scene is registered.");
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			s_DeferredActivation = new List<GameObject>();
			try
			{
				build();
			}
			finally
			{
				List<GameObject> made = s_DeferredActivation;
				s_DeferredActivation = null;
				foreach (GameObject go in made)
				{
					if (!go.m_Destroyed && go.activeInHierarchy)
					{
						Activate(go);
					}
				}
			}
			SceneManager.OnSceneLoaded(new Scene(buildIndex), LoadSceneMode.Single);
		}

		// ---- the player loop ----

		/// <summary>One frame: fixed step, Invokes, Start, Update, coroutines, LateUpdate, end of frame, destroys, scene load.</summary>
		internal static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			// This stub never sends a FixedUpdate message, so WaitForFixedUpdate just resumes at
			// the start of the next frame. Unity calls FixedUpdate zero or more times each frame
			// before Update and resumes WaitForFixedUpdate after those calls.
			Coroutines.Resume(Coroutine.Wait.FixedUpdate);
			RunInvokes();
			RunStarts();
			SendToStarted("Update");
			Coroutines.Resume(Coroutine.Wait.NextFrame);
			SendToStarted("LateUpdate");
			Coroutines.Resume(Coroutine.Wait.EndOfFrame);
			while (s_DestroyLater.Count > 0)
			{
				Object obj = s_DestroyLater[0];
				s_DestroyLater.RemoveAt(0);
				DestroyNow(obj);
			}
			if (s_PendingScene >= 0)
			{
				int scene = s_PendingScene;
				s_PendingScene = -1;
				LoadScene(scene);
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			for (int pass = 0; any && pass < 10; pass++)
			{
				any = false;
				foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
				{
					if (!behaviour.m_Started && behaviour.m_Awoken && behaviour.m_Enabled && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
					{
						behaviour.m_Started = true;
						any = true;
						Send(behaviour, "Start");
					}
				}
			}
		}

		private static void SendToStarted(string message)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && behaviour.m_Enabled && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
				{
					Send(behaviour, message);
				}
			}
		}

		/// <summary>
		/// OnApplicationQuit to every behaviour; the frames go on (at most a few seconds) until the
		/// coroutines it started have ended, so that a save begun there is written; then the
		/// player stops.
		/// </summary>
		internal static void Quit()
		{
			if (s_HasQuit)
			{
				return;
			}
			s_QuitRequested = false;
			List<Coroutine> started = Broadcast("OnApplicationQuit");
			// Frames keep running after OnApplicationQuit here, for up to three seconds of real
			// time, while any coroutine it started is still running. Unity runs no further frames
			// once OnApplicationQuit has been sent.
			float until = Time.realtimeSinceStartup + 3f;
			while (started.Exists(Coroutines.IsRunning) && Time.realtimeSinceStartup < until)
			{
				Host.PacedFrame();
			}
			PlayerPrefs.Save();
			s_HasQuit = true;
		}

		/// <summary>Drops the whole world (sending nothing) and every pending thing, for a fresh start.</summary>
		internal static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_DestroyLater.Clear();
			s_Invokes.Clear();
			s_Scenes.Clear();
			s_DeferredActivation = null;
			s_PendingScene = -1;
			s_QuitRequested = false;
			s_HasQuit = false;
			Coroutines.Clear();
		}
	}
}
