// Part of the stand-in engine (no Unity counterpart): Object.Instantiate's copy of a hierarchy with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static GameObject GameObjectOf(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null && obj is Component)
			{
				go = ((Component)obj).gameObject;
			}
			return go;
		}

		/// <summary>
		/// Copies the hierarchy of original (a GameObject, or a component's GameObject) with every
		/// component and its serialized fields; references to objects inside the copied hierarchy
		/// point into the copy, others stay. The copy is named "(Clone)" and put into the world
		/// (under parent when given), where it wakes if active.
		/// </summary>
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPosition, Vector3 position)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = GameObjectOf(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (source == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = asset;
				CopyFields(original, asset, map);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject clone = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			clone.m_Name = source.m_Name + "(Clone)";
			if (parent != null)
			{
				// The world position kept here is the local position the clone copied from the
				// source, so it matches the original's world position only when the original is a
				// root. Unity keeps the original's world position, rotation and scale whatever its
				// parent is.
				Vector3 worldPosition = clone.m_Transform.m_LocalPosition;
				Engine.Attach(clone.m_Transform, parent);
				if (worldPositionStays)
				{
					clone.m_Transform.position = worldPosition;
				}
			}
			if (setPosition)
			{
				clone.m_Transform.position = position;
			}
			if (parent == null || !parent.m_GameObject.m_IsTemplate)
			{
				Engine.Place(clone);
			}
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.m_Name, source.m_Transform.GetType());
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.m_Tag = source.m_Tag;
			map[source] = clone;
			Transform from = source.m_Transform;
			Transform to = clone.m_Transform;
			to.m_LocalPosition = from.m_LocalPosition;
			to.m_LocalEulerAngles = from.m_LocalEulerAngles;
			to.m_LocalScale = from.m_LocalScale;
			map[from] = to;
			foreach (Component component in source.m_Components)
			{
				if (component is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.m_GameObject = clone;
				clone.m_Components.Add(copy);
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)copy).m_Enabled = behaviour.m_Enabled;
				}
				map[component] = copy;
			}
			foreach (Transform child in from.m_Children)
			{
				GameObject childClone = CloneTree(child.m_GameObject, map);
				childClone.m_Transform.m_Parent = to;
				to.m_Children.Add(childClone.m_Transform);
			}
			return clone;
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in Serialization.Fields(from.GetType()))
			{
				field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null))
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (depth > 10)
			{
				return null;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			object instance = Activator.CreateInstance(value.GetType(), true);
			foreach (FieldInfo field in Serialization.Fields(value.GetType()))
			{
				field.SetValue(instance, CopyValue(field.GetValue(value), map, depth + 1));
			}
			return instance;
		}
	}
}
