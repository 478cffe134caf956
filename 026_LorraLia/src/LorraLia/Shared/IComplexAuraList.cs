using System.Collections.Specialized;
using DynamicData;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

/// <summary>
/// A group of aura entities held in one live list: observable as a DynamicData list, editable in
/// one change set, enumerable and bindable through Collection.
/// </summary>
public interface IComplexAuraList<T> : IObservableList<T>, IEnumerable<T>, INotifyCollectionChanged
{
    void Edit(Action<IExtendedList<T>> updateAction);

    IReadOnlyObservableCollection<T> Collection { get; }
}
