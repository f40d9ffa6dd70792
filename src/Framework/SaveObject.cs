using System;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
	// String-keyed node of a save document, in insertion order. An enum key is stored under its name.
	public class SaveObject : SaveValue, IEnumerable<KeyValuePair<string, SaveValue>>
	{
		readonly List<string> _keys = new List<string>();
		readonly Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();

		public SaveValue this[string key]
		{
			get
			{
				SaveValue value;
				return _values.TryGetValue(key, out value) ? value : null;
			}
			set
			{
				if (!_values.ContainsKey(key))
				{
					_keys.Add(key);
				}

				_values[key] = value;
			}
		}

		public SaveValue this[Enum key]
		{
			get { return this[key.ToString()]; }
			set { this[key.ToString()] = value; }
		}

		// The label names the entry for a reader of the data; the key alone addresses it.
		public SaveValue this[string key, string label]
		{
			set { this[key] = value; }
		}

		public bool Has(string key)
		{
			return _values.ContainsKey(key);
		}

		public bool Has(Enum key)
		{
			return Has(key.ToString());
		}

		public SaveValue Get(Enum key, SaveValue defaultValue)
		{
			return Has(key) ? this[key] : defaultValue;
		}

		public IEnumerator<KeyValuePair<string, SaveValue>> GetEnumerator()
		{
			foreach (string key in _keys)
			{
				yield return new KeyValuePair<string, SaveValue>(key, _values[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
