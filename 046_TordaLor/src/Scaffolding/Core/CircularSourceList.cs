using System;
using System.Collections.Generic;
using DynamicData;

namespace TordaLor.Scaffolding;

/// <summary>
/// A DynamicData source list that keeps at most Capacity items: an edit that makes it longer drops
/// the oldest items (from the start) in the same change set.
/// </summary>
public sealed class CircularSourceList<T> : ISourceList<T>
{
    private readonly SourceList<T> list = new();

    public CircularSourceList(int capacity)
    {
        Capacity = capacity;
    }

    public int Capacity { get; }

    public IReadOnlyList<T> Items => list.Items;

    public int Count => list.Count;

    public IObservable<int> CountChanged => list.CountChanged;

    public IObservable<IChangeSet<T>> Connect(Func<T, bool> predicate = null) => list.Connect(predicate);

    public IObservable<IChangeSet<T>> Preview(Func<T, bool> predicate = null) => list.Preview(predicate);

    public void Edit(Action<IExtendedList<T>> updateAction)
    {
        list.Edit(items =>
        {
            updateAction(items);
            if (items.Count > Capacity)
            {
                items.RemoveRange(0, items.Count - Capacity);
            }
        });
    }

    public void Dispose() => list.Dispose();
}
