// Stand-in for Unity's GameObject: components, tag, layer, activation (Awake/OnEnable/OnDisable), Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal bool m_IsAsset;
		internal int m_Layer;
		internal string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.s_GameObjects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer in this stub; Unity accepts only 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null ? !m_IsAsset : m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }
		internal bool activeInTree { get { return !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInTree); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				EngineHost.ActivationChanged(this);
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), 0, true)); }
		public Component GetComponentInChildren(Type type) { return First(Collect(type, 1, false)); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return Collect(type, 1, false).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return Cast<T>(Collect(typeof(T), 1, false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Collect(typeof(T), 1, includeInactive)); }
		public Component GetComponentInParent(Type type) { return First(Collect(type, 2, false)); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Deliver(this, methodName, value, options); }

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in EngineHost.s_GameObjects)
				if (go.activeInHierarchy && MatchesPath(go.m_Transform, parts, parts.Length - 1, rooted))
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// for a tag missing from the tag list.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.s_GameObjects)
				if (go.activeInHierarchy && go.m_Tag == tag)
					found.Add(go);
			return found.ToArray();
		}

		static bool MatchesPath(Transform t, string[] parts, int index, bool rooted)
		{
			if (index < 0 || parts[index].Length == 0)
				return !rooted || t == null;
			if (t == null || t.m_GameObject.m_Name != parts[index])
				return false;
			return MatchesPath(t.m_Parent, parts, index - 1, rooted);
		}

		// mode 0: this object, 1: this and children (depth first), 2: this and parents
		internal List<Component> Collect(Type type, int mode, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (mode == 1)
				CollectChildren(m_Transform, type, includeInactive, found);
			else
				for (Transform t = m_Transform; t != null; t = mode == 2 ? t.m_Parent : null)
					if (mode == 0 || includeInactive || t.m_GameObject.activeInTree)
						foreach (Component c in t.m_GameObject.m_Components)
							if (!c.m_Destroyed && type.IsInstanceOfType(c))
								found.Add(c);
			return found;
		}

		static void CollectChildren(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t.m_GameObject.activeInTree)
				return;
			foreach (Component c in t.m_GameObject.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					found.Add(c);
			foreach (Transform child in t.m_Children)
				CollectChildren(child, type, includeInactive, found);
		}

		static Component First(List<Component> list) { return list.Count > 0 ? list[0] : null; }

		internal static T[] Cast<T>(List<Component> list)
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = (T)(object)list[i];
			return result;
		}
	}
}
