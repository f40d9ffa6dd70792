// Stand-in for Unity's Instantiate: deep copy of a hierarchy (or object) with its serialized fields, references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
		}

		internal static Object Instantiate(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!Object.Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).gameObject;
			if (source != null)
			{
				GameObject clone = CloneTree(source, null, map);
				clone.m_Name = source.m_Name + "(Clone)";
				clone.m_Transform.m_LocalPosition = setPose ? position : source.m_Transform.position;
				clone.m_Transform.m_LocalRotation = setPose ? rotation : source.m_Transform.rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				EngineHost.ActivationChanged(clone);
				return map[original];
			}
			Object copy = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : original.ShallowCopy();
			map[original] = copy;
			CopyFields(original, copy, map);
			copy.m_Name = original.m_Name + "(Clone)";
			if (copy is ScriptableObject)
			{
				Messages.Call(copy, "Awake");
				Messages.Call(copy, "OnEnable");
			}
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.m_Name);
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.m_Layer = source.m_Layer;
			clone.m_Tag = source.m_Tag;
			map[source] = clone;
			Transform st = source.m_Transform, ct = clone.m_Transform;
			map[st] = ct;
			ct.m_LocalPosition = st.m_LocalPosition;
			ct.m_LocalRotation = st.m_LocalRotation;
			ct.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				ct.m_Parent = parent;
				parent.m_Children.Add(ct);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				EngineHost.Attach(clone, cc);
				map[c] = cc;
			}
			foreach (Transform child in st.m_Children)
				CloneTree(child.m_GameObject, ct, map);
			return clone;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); !IsCoreType(t); t = t.BaseType)
				CopyDeclaredFields(t, source, target, map, 0);
			if (source is Behaviour)
				((Behaviour)target).m_Enabled = ((Behaviour)source).m_Enabled;
		}

		static void CopyDeclaredFields(Type t, object source, object target, Dictionary<Object, Object> map, int depth)
		{
			bool engine = t.Assembly == s_Engine;
			foreach (FieldInfo f in t.GetFields(Flags))
				if (engine || IsSerialized(f))
					f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == s_Engine)
				return true;
			if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
				return IsSerializableType(t.GetElementType(), false);
			if (allowCollection && IsList(t))
				return IsSerializableType(t.GetGenericArguments()[0], false);
			return IsCustomSerializable(t);
		}

		static bool IsCustomSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a [Serializable] class type stays null in the copy here, while
			// Unity's serializer gives the copy a new default instance of the field's type.
			if (value == null)
				return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || depth > 10)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return array.Clone();
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CloneValue(item, map, depth + 1));
				return copy;
			}
			bool engine = t.Assembly == s_Engine;
			if (!engine && !IsCustomSerializable(t))
				return value;
			if (engine && t.IsValueType)
				return value;
			// The copy takes the value's runtime type, so a derived instance stays derived;
			// Unity's serializer stores such a field as its declared type, so the copy comes back
			// as that type.
			object result = t.IsValueType || t.GetConstructor(Flags, null, Type.EmptyTypes, null) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				CopyDeclaredFields(bt, value, result, map, depth + 1);
			return result;
		}
	}
}
