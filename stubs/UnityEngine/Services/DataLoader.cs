// Stand-in for Unity's asset deserialization: reads <Folder>/<name>.json ("$type": class name) into a ScriptableObject, fills public and [SerializeField] fields by name (other data objects by name), then OnAfterDeserialize, Awake, OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unity loads ScriptableObjects from serialized assets in the build; here each one is read
	/// from a JSON file under Folder, and Load keeps one instance per file.
	/// </summary>
	public static class DataLoader
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static string _folder;

		public static string Folder
		{
			get
			{
				if (_folder == null)
				{
					_folder = Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory);
				}
				return _folder;
			}
			set
			{
				_folder = value;
				_cache.Clear();
			}
		}

		public static Object Load(string name)
		{
			string file = FileOf(name);
			if (file == null)
			{
				return null;
			}
			Object loaded;
			if (_cache.TryGetValue(file, out loaded) && loaded != null)
			{
				return loaded;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), _options))
				{
					return Create(document.RootElement, null, Path.GetFileName(name), file);
				}
			}
			catch (Exception e)
			{
				_cache.Remove(file);
				throw new InvalidDataException("DataLoader: " + file + ": " + e.Message, e);
			}
		}

		public static void Fill(object target, string name)
		{
			string file = FileOf(name);
			if (file == null)
			{
				throw new FileNotFoundException("No data file for " + name + " in " + Folder);
			}
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), _options))
			{
				Fill(target, document.RootElement);
			}
			ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
			if (receiver != null)
			{
				receiver.OnAfterDeserialize();
			}
		}

		internal static string FileOf(string name)
		{
			if (string.IsNullOrEmpty(name) || Folder == null)
			{
				return null;
			}
			string file = Path.GetFullPath(Path.Combine(Folder, name + ".json"));
			return File.Exists(file) ? file : null;
		}

		internal static void Clear()
		{
			_cache.Clear();
		}

		static string Find(string start)
		{
			for (DirectoryInfo directory = new DirectoryInfo(start); directory != null; directory = directory.Parent)
			{
				string data = Path.Combine(directory.FullName, "data");
				if (Directory.Exists(data))
				{
					return data;
				}
			}
			return null;
		}

		static Object Create(JsonElement json, Type fieldType, string name, string cacheKey)
		{
			JsonElement typeName;
			Type type = json.TryGetProperty("$type", out typeName) ? FindType(typeName.GetString(), fieldType ?? typeof(ScriptableObject)) : fieldType;
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("DataLoader: " + name + " names no concrete ScriptableObject class in \"$type\"");
				return null;
			}
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = name;
			if (cacheKey != null)
			{
				_cache[cacheKey] = instance;
			}
			Fill(instance, json);
			ISerializationCallbackReceiver receiver = instance as ISerializationCallbackReceiver;
			if (receiver != null)
			{
				receiver.OnAfterDeserialize();
			}
			Messages.Call(instance, "Awake");
			Messages.Call(instance, "OnEnable");
			return instance;
		}

		static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty property in json.EnumerateObject())
			{
				if (property.Name.StartsWith("$"))
				{
					continue;
				}
				FieldInfo field = FindField(target.GetType(), property.Name);
				if (field == null)
				{
					Debug.LogWarning("DataLoader: " + target.GetType().Name + " has no serialized field " + property.Name);
					continue;
				}
				try
				{
					field.SetValue(target, Convert(property.Value, field.FieldType, field.Name));
				}
				catch (Exception e) when (!(e is InvalidDataException))
				{
					throw new InvalidDataException("field " + field.Name + ": " + e.Message, e);
				}
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Declared);
				if (field != null && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
				{
					return field;
				}
			}
			return null;
		}

		static object Convert(JsonElement json, Type type, string name)
		{
			// A JSON null leaves a reference field null; Unity's serializer never keeps null in a
			// field of a plain serializable class and gives it a new instance instead.
			if (json.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			}
			if (type == typeof(bool))
			{
				return json.ValueKind == JsonValueKind.Number ? json.GetInt32() != 0 : json.GetBoolean();
			}
			if (type.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			}
			if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
			{
				return System.Convert.ChangeType(json.GetDouble(), type);
			}
			if (type.IsPrimitive)
			{
				return System.Convert.ChangeType(json.GetInt64(), type);
			}
			// Lists of lists and arrays of arrays are filled here too, while Unity's serializer
			// skips nested collections.
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
				foreach (JsonElement item in json.EnumerateArray())
				{
					list.Add(Convert(item, elementType, name));
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array array = Array.CreateInstance(elementType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return json.ValueKind == JsonValueKind.String ? Resources.Load(json.GetString(), type) : Create(json, type, name, null);
			}
			// Plain classes are built here whether or not they carry [Serializable], and "$type"
			// can pick a subclass; Unity needs [Serializable] and keeps the declared type unless
			// the field has [SerializeReference].
			JsonElement typeName;
			Type concrete = json.TryGetProperty("$type", out typeName) ? FindType(typeName.GetString(), type) : type;
			object value = Activator.CreateInstance(concrete, true);
			Fill(value, json);
			return value;
		}

		static Type FindType(string name, Type baseType)
		{
			Type type = null;
			string key = baseType.FullName + ":" + name;
			if (name == null || _types.TryGetValue(key, out type))
			{
				return type;
			}
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null)
			{
				foreach (AssemblyName reference in entry.GetReferencedAssemblies())
				{
					try
					{
						Assembly.Load(reference);
					}
					catch (Exception)
					{
					}
				}
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type candidate in Types(assembly))
				{
					if (baseType.IsAssignableFrom(candidate) && (candidate.FullName == name || (type == null && candidate.Name == name)))
					{
						type = candidate;
					}
				}
			}
			_types[key] = type;
			return type;
		}

		static Type[] Types(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}
	}
}
