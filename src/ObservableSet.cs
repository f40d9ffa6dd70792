/*
 * Wraps a HashSet and raises Added, Removed or Cleared only when an operation actually changes the
 * set, so listeners can track membership without polling. Events fire after the set is updated, so
 * handlers already see the new contents. The caller supplies the HashSet and it is used directly,
 * so changes made through that reference raise no events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Observable collection of items that triggers events when elements are added and removed to/from the collection.
/// </summary>
/// <typeparam name="T">The reference type of collection elements</typeparam>
public class ObservableSet<T> : IEnumerable, ICollection<T>, IEnumerable<T>
{
	private HashSet<T> _set;

	/// <summary>
	/// Stores the given set reference as is; a null set makes every later member that reads it
	/// throw NullReferenceException.
	/// </summary>
	public ObservableSet(HashSet<T> set)
	{
		_set = set;
	}

    /// <summary>
    /// Event triggered when an element has been added to the collection.
    /// </summary>
    public event Action<T> Added;

    /// <summary>
    /// Event triggered when an element has been removed from the collection.
    /// </summary>
    public event Action<T> Removed;

    /// <summary>
    /// Event triggered when the whole collection has been cleared.
    /// </summary>
    public event Action Cleared;

	/// <summary>
	/// Explicit interface member that drops the bool result, because ICollection&lt;T&gt;.Add
	/// returns void.
	/// </summary>
	void ICollection<T>.Add(T item)
	{
		Add(item);
	}
	
	System.Collections.IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

    /// <summary>
    /// Adds an item to this ICollection<T>.
    /// </summary>
    /// <param name="item">The item to add to the ICollection.</param>
    public bool Add(T item)
	{
        // Ignore duplicates
		bool added = _set.Add(item);
        // A duplicate makes HashSet.Add return false, so there is no Added event and false is
        // returned.
        if (added 
            && Added != null) 
                Added(item);

		return added;
	}
	
    /// <summary>
    /// Removes all items from this ICollection<T>.
    /// </summary>
    public void Clear()
	{
		// Checked before clearing so an already empty set raises no Cleared event; clearing never
		// raises per-item Removed events.
		bool empty = (_set.Count == 0);
		_set.Clear();

        if (!empty
            && Cleared != null)
            Cleared();
    }

    /// <summary>
    /// Determines whether item exists in the collection.
    /// </summary>
    /// <param name="item">The item to locate.</param>
    public bool Contains(T item)
    {
        return  _set.Contains(item);
    }
	
    /// <summary>
    /// Copies the entire collection into the specified array starting at arrayIndex.
    /// </summary>
    /// <param name="array">The array to copy items into.</param>
    /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which writing should begin.</param>
    public void CopyTo(T[] array, int arrayIndex)
	{
		_set.CopyTo(array, arrayIndex);
	}
	
    /// <summary>
    /// Removes the specified item from this ICollection<T>.
    /// </summary>
    /// <param name="item">The item to remove.</param>
    public bool Remove(T item)
	{
		bool removed = _set.Remove(item);
		if (removed
            && Removed != null) 
                Removed(item);

        return removed;
	}

    /// <summary>
    /// Gets the number of items in this ICollection<T>.
    /// </summary>
    public int Count { get { return _set.Count; } }
    public bool IsReadOnly { get { return false; } }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
    /// </returns>
    public IEnumerator<T> GetEnumerator()
	{
		// HashSet's struct enumerator is boxed and cast to the generic interface it implements.
		return (IEnumerator<T>)_set.GetEnumerator();
	}
}
