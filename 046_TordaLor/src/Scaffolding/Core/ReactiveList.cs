using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TordaLor.Scaffolding;

/// <summary>
/// Read-only view of a list that notifies about its changes.
/// </summary>
public interface IReadOnlyReactiveList<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
}

/// <summary>
/// Observable list whose changes are serialized, so items may be added from several threads.
/// </summary>
public sealed class ReactiveList<T> : ObservableCollection<T>, IReadOnlyReactiveList<T>
{
    private readonly object gate = new();

    public ReactiveList()
    {
    }

    public ReactiveList(IEnumerable<T> items) : base(items)
    {
    }

    protected override void InsertItem(int index, T item)
    {
        lock (gate)
        {
            base.InsertItem(index, item);
        }
    }

    protected override void RemoveItem(int index)
    {
        lock (gate)
        {
            base.RemoveItem(index);
        }
    }

    protected override void SetItem(int index, T item)
    {
        lock (gate)
        {
            base.SetItem(index, item);
        }
    }

    protected override void ClearItems()
    {
        lock (gate)
        {
            base.ClearItems();
        }
    }
}
