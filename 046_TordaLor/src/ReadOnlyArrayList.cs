/*
 * Wraps an array behind the generic and non-generic list and collection interfaces, giving read
 * access while every mutating member throws NotSupportedException. Every member is an explicit
 * interface implementation, so apart from the constructor callers reach it only through one of
 * those interfaces. Reads, searches, copies and enumeration are all passed through to the wrapped
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ReadOnlyArrayList<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    /// <summary>
    /// The constructor keeps the caller's array reference rather than a copy, so later writes to
    /// that array show through this wrapper.
    /// </summary>
    private readonly T[] data;

    public ReadOnlyArrayList(T[] data)
    {
        this.data = data;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator boxes value-type elements; the generic one below does not.
        return data.GetEnumerator();
    }

    int ICollection.Count => data.Length;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The wrapper itself serves as the lock object, as IsSynchronized reports false.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        data.CopyTo(array, index);
    }

    object? IList.this[int index]
    {
        // An index outside 0 to Length-1 throws IndexOutOfRangeException from the array.
        get => data[index];
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    bool IList.Contains(object? value)
    {
        // Uses the array's own IList search, which compares elements with Equals.
        return ((IList)data).Contains(value);
    }

    int IList.IndexOf(object? value)
    {
        return ((IList)data).IndexOf(value);
    }

    void IList.Insert(int index, object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return ((IEnumerable<T>)data).GetEnumerator();
    }

    int IReadOnlyCollection<T>.Count => data.Length;

    /// <summary>
    /// Read-only indexer; the same array access and range rule as the other indexers.
    /// </summary>
    T IReadOnlyList<T>.this[int index] => data[index];

    int ICollection<T>.Count => data.Length;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T>.Contains(T item)
    {
        // The array's ICollection<T> search uses the element type's default equality.
        return ((ICollection<T>)data).Contains(item);
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        ((ICollection<T>)data).CopyTo(array, arrayIndex);
    }

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException();
    }

    T IList<T>.this[int index]
    {
        get => data[index];
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T item)
    {
        // Returns -1 when the item is absent, as the array's IList<T> search does.
        return ((IList<T>)data).IndexOf(item);
    }

    void IList<T>.Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }
}
