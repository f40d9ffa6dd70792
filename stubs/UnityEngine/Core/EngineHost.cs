// Host side of the engine stand-in: object registry, lifecycle (Awake/OnEnable/Start/OnDisable/OnDestroy), the frame loop, scenes, prefab assets, application events, test reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		sealed class PendingDestroy
		{
			public Object Target;
			public double At;
		}

		internal static List<GameObject> s_GameObjects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
		internal static List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		static List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static List<GameObject> s_PendingActivation = new List<GameObject>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static int s_SuspendActivation;
		static string s_DataFolder = Path.Combine(Path.GetTempPath(), "unity-standin");

		public static string DataFolder { get { return s_DataFolder; } set { s_DataFolder = value; } }
		public static float FrameTime { get; set; } = 1f / 30f;
		public static bool QuitRequested { get; internal set; }

		/// <summary>
		/// Each call moves time on by the fixed FrameTime, scaled by timeScale; Unity measures the
		/// real time between frames.
		/// </summary>
		public static void Frame()
		{
			float frameTime = FrameTime;
			float dt = frameTime * Time.s_TimeScale;
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = frameTime;
			Time.s_UnscaledTime += frameTime;
			Time.s_DeltaTime = dt;
			Time.s_Time += dt;
			foreach (AsyncOperation op in s_Operations.ToArray())
			{
				if (op.m_DueFrame > Time.s_FrameCount)
					continue;
				s_Operations.Remove(op);
				op.m_Complete();
				op.m_IsDone = true;
			}
			RunStarts();
			while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_InFixedStep = true;
				CallAll("FixedUpdate");
				Physics.Step(Time.s_FixedDeltaTime);
				Scheduler.Resume(1);
				Time.s_InFixedStep = false;
			}
			RunStarts();
			CallAll("Update");
			Scheduler.Resume(0);
			Scheduler.RunInvokes();
			CallAll("LateUpdate");
			Scheduler.Resume(2);
			RunDestroys();
			Input.EndFrame();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void RunSeconds(float seconds)
		{
			double passed = 0;
			while (passed < seconds - 1e-6)
			{
				Frame();
				passed += Time.s_TimeScale > 0f ? Time.s_DeltaTime : Time.s_UnscaledDeltaTime;
			}
		}

		public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }
		public static void ApplicationFocus(bool focus) { SendToAll("OnApplicationFocus", focus); }

		public static void ApplicationQuit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			GameObject[] all = s_GameObjects.ToArray();
			for (int i = all.Length - 1; i >= 0; i--)
				if (Object.Alive(all[i]) && all[i].m_Transform.m_Parent == null)
					DestroyNow(all[i]);
			foreach (ScriptableObject so in s_Scriptables.ToArray())
				DestroyNow(so);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Scriptables.Clear();
			s_Operations.Clear();
			s_StartQueue.Clear();
			s_Destroys.Clear();
			s_PendingActivation.Clear();
			s_Scenes.Clear();
			s_SuspendActivation = 0;
			Scheduler.Clear();
			Time.Reset();
			Application.ResetSettings();
			FrameTime = 1f / 30f;
			QuitRequested = false;
			Resources.Clear();
			PlayerPrefs.Reload();
			Input.Reset();
			Social.Active = null;
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			MakeAsset(go);
			return go;
		}

		internal static void MakeAsset(GameObject go)
		{
			if (go.m_Transform.m_Parent != null)
				go.m_Transform.SetParent(null, true);
			go.m_IsAsset = true;
			go.m_DontDestroy = true;
			Deactivate(go);
		}

		public static void AddSceneContent(string sceneName, Action build)
		{
			Action existing;
			s_Scenes.TryGetValue(sceneName, out existing);
			s_Scenes[sceneName] = existing + build;
		}

		internal static void LoadLevel(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in s_GameObjects.ToArray())
					if (Object.Alive(go) && go.m_Transform.m_Parent == null && !go.m_DontDestroy)
						DestroyNow(go);
				Application.s_LoadedLevelName = name;
				Time.s_LevelStart = Time.s_Time;
			}
			Action build;
			if (!s_Scenes.TryGetValue(name, out build) || build == null)
				return;
			s_SuspendActivation++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_SuspendActivation--;
			}
			if (s_SuspendActivation > 0)
				return;
			GameObject[] pending = s_PendingActivation.ToArray();
			s_PendingActivation.Clear();
			foreach (GameObject go in pending)
				if (Object.Alive(go))
					ActivationChanged(go);
		}

		/// <summary>
		/// The load completes during the next Frame, before that frame's Start calls, however much
		/// the scene builds. Unity loads in the background over as many frames as loading takes.
		/// </summary>
		internal static AsyncOperation LoadLevelAsync(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_DueFrame = Time.s_FrameCount + 1;
			op.m_Complete = () => LoadLevel(name, additive);
			s_Operations.Add(op);
			return op;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour)
				s_Behaviours.Add((MonoBehaviour)c);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform))
				return go.m_Transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
						AddComponent(go, required);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			if (c is MonoBehaviour && go.activeInHierarchy)
				ActivationChanged(go);
			return c;
		}

		// called when go's activeInHierarchy may have changed (or new components need waking)
		internal static void ActivationChanged(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				Deactivate(go);
				return;
			}
			if (s_SuspendActivation > 0)
			{
				s_PendingActivation.Add(go);
				return;
			}
			Activate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				if (!go.activeInHierarchy)
					return;
				if (!mb.m_Awoken)
				{
					mb.m_Awoken = true;
					Messages.Call(mb, "Awake");
				}
				if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && go.activeInHierarchy)
					UpdateEnabled(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.activeInHierarchy)
					Activate(child.m_GameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				if (mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					Messages.Call(mb, "OnDisable");
				}
				Scheduler.Stop(mb, null);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Deactivate(child.m_GameObject);
		}

		internal static void UpdateEnabled(MonoBehaviour mb)
		{
			if (mb.m_Enabled && !mb.m_EnableCalled)
			{
				mb.m_EnableCalled = true;
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_StartQueue.Add(mb);
				}
				Messages.Call(mb, "OnEnable");
			}
			else if (!mb.m_Enabled && mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100 && s_StartQueue.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_StartQueue.ToArray())
				{
					if (mb.m_Destroyed || !mb.m_EnableCalled)
					{
						if (mb.m_Destroyed)
							s_StartQueue.Remove(mb);
						continue;
					}
					s_StartQueue.Remove(mb);
					mb.m_StartQueued = false;
					mb.m_Started = true;
					any = true;
					System.Reflection.MethodInfo start = Messages.Find(mb.GetType(), "Start", 0);
					if (start == null)
						continue;
					System.Collections.IEnumerator routine = Messages.Invoke(mb, start, null) as System.Collections.IEnumerator;
					if (routine != null && Object.Alive(mb))
						mb.StartCoroutine(routine);
				}
				if (!any)
					break;
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
					Messages.Call(mb, message);
		}

		static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					Messages.Call(mb, message, value);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			PendingDestroy d = new PendingDestroy();
			d.Target = obj;
			d.At = Time.s_Time + delay;
			s_Destroys.Add(d);
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				List<PendingDestroy> due = s_Destroys.FindAll(d => d.At <= Time.s_Time + 1e-6);
				if (due.Count == 0)
					break;
				s_Destroys.RemoveAll(d => due.Contains(d));
				foreach (PendingDestroy d in due)
					DestroyNow(d.Target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				Deactivate(go);
				List<GameObject> tree = new List<GameObject>();
				Collect(go.m_Transform, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && !c.m_Destroyed)
							Messages.Call(c, "OnDestroy");
				if (go.m_Transform.m_Parent != null)
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components)
						Forget(c);
					g.m_Destroyed = true;
					s_GameObjects.Remove(g);
				}
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the game object '" + component.name + "' instead.");
			}
			else if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					Messages.Call(mb, "OnDisable");
				}
				if (mb != null && mb.m_Awoken)
					Messages.Call(mb, "OnDestroy");
				if (component.m_GameObject != null)
					component.m_GameObject.m_Components.Remove(component);
				Forget(component);
			}
			else if (obj is ScriptableObject)
			{
				Messages.Call(obj, "OnDisable");
				Messages.Call(obj, "OnDestroy");
				obj.m_Destroyed = true;
				s_Scriptables.Remove((ScriptableObject)obj);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void Collect(Transform t, List<GameObject> into)
		{
			into.Add(t.m_GameObject);
			foreach (Transform child in t.m_Children)
				Collect(child, into);
		}

		static void Forget(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Scheduler.Stop(mb, null);
				Scheduler.CancelInvoke(mb, null);
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}
	}
}
