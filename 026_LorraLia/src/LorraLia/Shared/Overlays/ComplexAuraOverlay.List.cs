/*
 * Exposes this overlay's child overlays as an observable list by forwarding every list member to
 * one private SourceListEx. Connect, Preview, Edit, the counts, enumeration, CollectionChanged and
 * Collection all read or change that same list, so an edit made through any of them is seen by all
 * the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DynamicData;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Overlays;

public sealed partial class ComplexAuraOverlay : AuraObjectBase<EmptyAuraProperties>, IComplexAuraOverlay
{
    /// <summary>
    /// The only store of child overlays; it is created with the instance and is never replaced.
    /// </summary>
    private readonly ISourceListEx<IAuraOverlay> overlays = new SourceListEx<IAuraOverlay>();

    public IObservable<IChangeSet<IAuraOverlay>> Connect(Func<IAuraOverlay, bool> predicate = null)
    {
        return overlays.Connect(predicate);
    }

    public IObservable<IChangeSet<IAuraOverlay>> Preview(Func<IAuraOverlay, bool> predicate = null)
    {
        return overlays.Preview(predicate);
    }

    public IObservable<int> CountChanged => overlays.CountChanged;

    public IReadOnlyList<IAuraOverlay> Items => overlays.Items;

    public int Count => overlays.Count;

    public void Edit(Action<IExtendedList<IAuraOverlay>> updateAction)
    {
        overlays.Edit(updateAction);
    }

    public IEnumerator<IAuraOverlay> GetEnumerator()
    {
        return overlays.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Handlers are attached to and removed from the inner list, so removal must pass the same
    /// delegate that was added.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
        add => overlays.CollectionChanged += value;
        remove => overlays.CollectionChanged -= value;
    }

    public IReadOnlyObservableCollection<IAuraOverlay> Collection => overlays.Collection;
}
