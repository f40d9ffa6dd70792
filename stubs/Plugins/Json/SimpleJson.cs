// Stand-in for Prime31's SimpleJson: decode to Dictionary/List trees (System.Text.Json parses), mapped onto T value by value through the current strategy's virtual deserializeObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Prime31
{
	public static class SimpleJson
	{
		private static PocoJsonSerializerStrategy _strategy;

		public static PocoJsonSerializerStrategy currentJsonSerializerStrategy
		{
			get { return _strategy ?? (_strategy = new PocoJsonSerializerStrategy()); }
			set { _strategy = value; }
		}

		public static object decode(string json)
		{
			return JsonTree.Parse(json);
		}

		public static T decode<T>(string json)
		{
			return Map<T>(decode(json));
		}

		public static T decode<T>(string json, string rootElement)
		{
			IDictionary<string, object> root = decode(json) as IDictionary<string, object>;
			object value;
			if (root == null || !root.TryGetValue(rootElement, out value))
			{
				return default(T);
			}
			return Map<T>(value);
		}

		private static T Map<T>(object value)
		{
			object result = currentJsonSerializerStrategy.deserializeObject(value, typeof(T));
			return result == null ? default(T) : (T)result;
		}
	}

	public class PocoJsonSerializerStrategy
	{
		public virtual object deserializeObject(object value, Type type)
		{
			if (value == null || type == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return deserializeObject(value, underlying);
			}
			if (value is string || value is bool || value is long || value is double)
			{
				if (type.IsEnum && !(value is string))
				{
					return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			IDictionary<string, object> obj = value as IDictionary<string, object>;
			if (obj != null)
			{
				return ToObject(obj, type);
			}
			IList<object> list = value as IList<object>;
			return list != null ? ToList(list, type) : value;
		}

		protected virtual object serializeEnum(Enum p)
		{
			return Convert.ToInt64(p, CultureInfo.InvariantCulture);
		}

		private object ToObject(IDictionary<string, object> obj, Type type)
		{
			Type[] keyValue = GenericArguments(type, typeof(IDictionary<,>));
			if (keyValue != null)
			{
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(keyValue) : type);
				foreach (KeyValuePair<string, object> pair in obj)
				{
					dictionary[deserializeObject(pair.Key, keyValue[0])] = deserializeObject(pair.Value, keyValue[1]);
				}
				return dictionary;
			}
			object result = Activator.CreateInstance(type, true);
			foreach (KeyValuePair<string, object> pair in obj)
			{
				FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
				PropertyInfo property = field == null ? type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance) : null;
				if (field != null && !field.IsInitOnly)
				{
					field.SetValue(result, deserializeObject(pair.Value, field.FieldType));
				}
				else if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
				{
					property.SetValue(result, deserializeObject(pair.Value, property.PropertyType), null);
				}
			}
			return result;
		}

		private object ToList(IList<object> list, Type type)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					array.SetValue(deserializeObject(list[i], type.GetElementType()), i);
				}
				return array;
			}
			Type[] arguments = GenericArguments(type, typeof(IEnumerable<>));
			Type element = arguments == null ? typeof(object) : arguments[0];
			IList result = (IList)Activator.CreateInstance(type.IsInterface || type.IsAbstract ? typeof(List<>).MakeGenericType(element) : type);
			foreach (object item in list)
			{
				result.Add(deserializeObject(item, element));
			}
			return result;
		}

		private static Type[] GenericArguments(Type type, Type definition)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
			{
				return type.GetGenericArguments();
			}
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == definition)
				{
					return face.GetGenericArguments();
				}
			}
			return null;
		}
	}
}

namespace Prime31.Reflection
{
	public static class ReflectionUtils
	{
		public static bool isNullableType(Type type)
		{
			return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}
	}
}
