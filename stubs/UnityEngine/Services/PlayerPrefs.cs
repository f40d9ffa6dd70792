// Stand-in for Unity's PlayerPrefs: int/float/string values in memory, saved as JSON to <EngineHost.DataFolder>/PlayerPrefs.json by Save(), read lazily at first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_values = Read();
				}
				return _values;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json"); }
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		/// <summary>
		/// Values are grouped by type into "int", "float" and "string" sections so that Read can
		/// restore each type. Unity keeps preferences in a platform store instead: the registry, a
		/// plist or an XML file.
		/// </summary>
		public static void Save()
		{
			Dictionary<string, Dictionary<string, object>> sections = new Dictionary<string, Dictionary<string, object>>();
			sections["int"] = new Dictionary<string, object>();
			sections["float"] = new Dictionary<string, object>();
			sections["string"] = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				sections[pair.Value is int ? "int" : pair.Value is float ? "float" : "string"][pair.Key] = pair.Value;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(sections, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void Reload()
		{
			_values = null;
		}

		static Dictionary<string, object> Read()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return values;
			}
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(FilePath)))
			{
				foreach (JsonProperty section in document.RootElement.EnumerateObject())
				{
					foreach (JsonProperty entry in section.Value.EnumerateObject())
					{
						switch (section.Name)
						{
							case "int": values[entry.Name] = entry.Value.GetInt32(); break;
							case "float": values[entry.Name] = entry.Value.GetSingle(); break;
							default: values[entry.Name] = entry.Value.GetString(); break;
						}
					}
				}
			}
			return values;
		}
	}
}
