// Stand-in for Unity's Input and TouchScreenKeyboard: no device; a host sets the device tilt (acceleration), presses keys with Input.SetKeyDown (seen until the end of the next EngineHost frame), holds named axes with Input.SetAxis and types through TouchScreenKeyboard.LastOpened.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Vector3 acceleration { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static void SetKeyDown(KeyCode key)
		{
			_keysDown.Add(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return _axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = Mathf.Clamp(value, -1f, 1f);
		}

		internal static void Reset()
		{
			_keysDown.Clear();
			_axes.Clear();
			acceleration = Vector3.zero;
		}

		internal static void EndFrame()
		{
			_keysDown.Clear();
		}
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
		public static TouchScreenKeyboard LastOpened { get; private set; }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			LastOpened = new TouchScreenKeyboard { text = text ?? "", active = true };
			return LastOpened;
		}
	}
}
