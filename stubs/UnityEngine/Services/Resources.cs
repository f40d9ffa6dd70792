// Stand-in for Unity's Resources: an asset registry hosts fill (Resources.Register), then data objects from the data folder (DataLoader), then a blank placeholder for art the project doesn't ship (texture, clip, prefab); null otherwise.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			_assets[path] = asset;
		}

		internal static void Clear()
		{
			_assets.Clear();
			_placeholders.Clear();
			AssetBundle.ClearAssets();
			DataLoader.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			Object asset;
			if (_assets.TryGetValue(path, out asset) && asset != null)
			{
				return Match(asset, systemTypeInstance);
			}
			if (DataLoader.FileOf(path) != null)
			{
				return Match(DataLoader.Load(path), systemTypeInstance);
			}
			// If Unity has no asset at a path it returns null, but this stub makes a blank
			// placeholder for textures, audio clips and GameObjects.
			return Placeholder(path, systemTypeInstance);
		}

		/// <summary>
		/// This only drops a cached placeholder, while Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in _placeholders)
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					_placeholders.Remove(pair.Key);
					return;
				}
			}
		}

		internal static Object Match(Object asset, Type type)
		{
			if (asset == null || type.IsInstanceOfType(asset))
			{
				return asset;
			}
			GameObject gameObject = asset as GameObject;
			return gameObject != null && typeof(Component).IsAssignableFrom(type) ? gameObject.GetComponent(type) : null;
		}

		static Object Placeholder(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object placeholder;
			if (_placeholders.TryGetValue(key, out placeholder) && placeholder != null)
			{
				return placeholder;
			}
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D))
			{
				placeholder = new Texture2D(2, 2);
			}
			else if (type == typeof(AudioClip))
			{
				placeholder = (Object)Activator.CreateInstance(typeof(AudioClip), true);
			}
			else if (type == typeof(GameObject))
			{
				placeholder = EngineHost.CreatePrefab(name);
			}
			else
			{
				return null;
			}
			placeholder.name = name;
			_placeholders[key] = placeholder;
			return placeholder;
		}
	}
}
