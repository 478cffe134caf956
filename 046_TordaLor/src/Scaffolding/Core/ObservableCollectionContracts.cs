using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using DynamicData;

namespace TordaLor.Scaffolding;

/// <summary>
/// A read-only list that notifies changes of its items, for binding views to a live list.
/// </summary>
public interface IReadOnlyObservableCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
}

/// <summary>
/// A source list that can also be enumerated and watched as a collection, and offers its items as
/// a bindable read-only collection.
/// </summary>
public interface ISourceListEx<T> : ISourceList<T>, IEnumerable<T>, INotifyCollectionChanged
{
    IReadOnlyObservableCollection<T> Collection { get; }
}

/// <summary>
/// ReadOnlyObservableCollection seen as an IReadOnlyObservableCollection.
/// </summary>
public sealed class ReadOnlyObservableCollectionEx<T> : ReadOnlyObservableCollection<T>, IReadOnlyObservableCollection<T>
{
    public ReadOnlyObservableCollectionEx(ObservableCollection<T> list) : base(list)
    {
    }
}
