using System;
using System.Collections;
using System.Collections.Generic;

namespace TordaLor.Scaffolding;

/// <summary>
/// A fixed-capacity buffer: once full, pushing at the back drops the item at the front.
/// </summary>
public sealed partial class CircularBuffer<T> : IEnumerable<T>
{
    private readonly T[] items;
    private int start;
    private int size;

    public CircularBuffer(int capacity)
    {
        if (capacity < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(capacity), capacity, "Capacity must be positive");
        }

        items = new T[capacity];
    }

    public int Capacity => items.Length;

    public int Size => size;

    public bool IsEmpty => size == 0;

    public T Front()
    {
        ThrowIfEmpty();
        return items[start];
    }

    public T Back()
    {
        ThrowIfEmpty();
        return items[(start + size - 1) % items.Length];
    }

    public void PushBack(T item)
    {
        if (size == items.Length)
        {
            items[start] = item;
            start = (start + 1) % items.Length;
            return;
        }

        items[(start + size) % items.Length] = item;
        size++;
    }

    /// <summary>
    /// From front (oldest) to back (newest).
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        for (var i = 0; i < size; i++)
        {
            yield return items[(start + i) % items.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private void ThrowIfEmpty()
    {
        if (size == 0)
        {
            throw new InvalidOperationException("Buffer is empty");
        }
    }
}
