using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A FIFO queue of fixed capacity kept in a ring: when it is full, EnQueue drops the oldest element.
/// Enumeration goes from the oldest element to the newest.
/// </summary>
public class CircularQueue<T> : IEnumerable<T>
{
    private T[] _items;
    private int _head = 0;   // index of the oldest element
    private int _count = 0;

    public CircularQueue(int capacity)
    {
        _items = new T[capacity > 0 ? capacity : 1];
    }

    public void EnQueue(T item)
    {
        if (_count == _items.Length)
        {
            _items[_head] = item;
            _head = (_head + 1) % _items.Length;
            return;
        }

        _items[(_head + _count) % _items.Length] = item;
        ++_count;
    }

    /// <summary>
    /// Removes and returns the element at position seq (1 = the oldest) of the enumeration order,
    /// or default(T) when there is no such element.
    /// </summary>
    public T DeQueueAtSeq(int seq)
    {
        if (seq < 1 || seq > _count)
        {
            return default(T);
        }

        int len = _items.Length;
        T item = _items[(_head + seq - 1) % len];
        for (int i = seq - 1; i < _count - 1; ++i)
        {
            _items[(_head + i) % len] = _items[(_head + i + 1) % len];
        }
        _items[(_head + _count - 1) % len] = default(T);
        --_count;
        return item;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < _count; ++i)
        {
            yield return _items[(_head + i) % _items.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
