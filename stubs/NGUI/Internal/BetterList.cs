// Replacement for NGUI 3.6: BetterList<T>, NGUI's array-backed list.
// As in NGUI, the indexer reads the buffer directly (no check against size) and Clear keeps the buffer,
// so an index past size but within the capacity returns whatever the buffer holds (null after RemoveAt).

using System.Collections.Generic;

/// <summary>
/// Unlike NGUI's BetterList, this stub has no Insert, Pop, ToArray, Trim or Release.
/// </summary>
public class BetterList<T>
{
	/// <summary>Direct access to the storage. Only the first 'size' items are in the list.</summary>
	public T[] buffer;

	/// <summary>Number of items in the list.</summary>
	public int size = 0;

	public delegate int CompareFunc (T left, T right);

	public IEnumerator<T> GetEnumerator ()
	{
		if (buffer != null)
		{
			for (int i = 0; i < size; ++i)
				yield return buffer[i];
		}
	}

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	void AllocateMore ()
	{
		T[] newList = (buffer != null) ? new T[System.Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0) buffer.CopyTo(newList, 0);
		buffer = newList;
	}

	/// <summary>Empties the list; the buffer is kept.</summary>
	public void Clear () { size = 0; }

	public void Add (T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}

	public bool Contains (T item)
	{
		return IndexOf(item) != -1;
	}

	public int IndexOf (T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> comp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i)
			if (comp.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove (T item)
	{
		int index = IndexOf(item);
		if (index == -1) return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt (int index)
	{
		if (buffer != null && index > -1 && index < size)
		{
			--size;
			buffer[index] = default(T);
			for (int b = index; b < size; ++b) buffer[b] = buffer[b + 1];
			buffer[size] = default(T);
		}
	}

	/// <summary>NGUI's stable bubble sort.</summary>
	public void Sort (CompareFunc comparer)
	{
		int start = 0;
		int max = size - 1;
		bool changed = true;

		while (changed)
		{
			changed = false;

			for (int i = start; i < max; ++i)
			{
				if (comparer(buffer[i], buffer[i + 1]) > 0)
				{
					T temp = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = temp;
					changed = true;
				}
				else if (!changed)
				{
					start = (i == 0) ? 0 : i - 1;
				}
			}
		}
	}
}
