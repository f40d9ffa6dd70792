using System;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
	// Ordered node of a save document.
	public class SaveArray : SaveValue, IEnumerable<SaveValue>
	{
		readonly List<SaveValue> _items = new List<SaveValue>();

		public int Count
		{
			get { return _items.Count; }
		}

		public SaveValue this[int index]
		{
			get { return _items[index]; }
		}

		public void Add(SaveValue value)
		{
			_items.Add(value);
		}

		// The label names the item for a reader of the data; items are read back by position.
		public void Add(SaveValue value, string label)
		{
			_items.Add(value);
		}

		public IEnumerator<SaveValue> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
