// Stand-in for Unity's LayerMask: Unity's built-in layers (0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI) and the project layer Terrain = 9.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "Terrain" };

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_names.Length; i++)
				if (s_names[i].Length > 0 && s_names[i] == layerName)
					return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
