/*
 * Action group that runs a list of child actions one after another. It exposes that list through
 * DynamicData source-list members, each forwarding to one private list. The group's run token is
 * passed to each child, so cancelling the group also cancels the token of the child that is
 * running, and later children are not started.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Actions;

public abstract class ComplexAuraAction<TAuraProperties> : AuraActionBase<TAuraProperties>, IComplexAuraAction
    where TAuraProperties : class, IAuraActionProperties, new()
{
    private readonly ISourceListEx<IAuraAction> actions = new SourceListEx<IAuraAction>();

    protected ComplexAuraAction()
    {
        RaisePropertiesWithBindings = true;
        // Ties the list's disposal to this object's Anchors.
        actions.AddTo(Anchors);
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        // Iterates a copy, so edits to the list during a run do not change which children run. An
        // exception from a child ends the loop.
        foreach (var action in actions.Items.ToArray())
        {
            // Checked before each child, so a cancel between children stops the run before the
            // next one starts.
            cancellationToken.ThrowIfCancellationRequested();
            if (action.IsIgnored)
            {
                continue;
            }
            await action.ExecuteAsync(cancellationToken);
        }
    }

    public IObservable<IChangeSet<IAuraAction>> Connect(Func<IAuraAction, bool> predicate = null)
    {
        return actions.Connect(predicate);
    }

    public IObservable<IChangeSet<IAuraAction>> Preview(Func<IAuraAction, bool> predicate = null)
    {
        return actions.Preview(predicate);
    }

    public IObservable<int> CountChanged => actions.CountChanged;
    public IReadOnlyList<IAuraAction> Items => actions.Items;
    public int Count => actions.Count;

    public void Add(IAuraAction item)
    {
        actions.Add(item);
    }

    public bool Remove(IAuraAction item)
    {
        return actions.Remove(item);
    }

    public void Edit(Action<IExtendedList<IAuraAction>> updateAction)
    {
        actions.Edit(updateAction);
    }

    public IEnumerator<IAuraAction> GetEnumerator()
    {
        return actions.Items.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
        // Handlers attach straight to the list's observable collection rather than to a wrapper.
        add => actions.Collection.CollectionChanged += value;
        remove => actions.Collection.CollectionChanged -= value;
    }

    public IReadOnlyObservableCollection<IAuraAction> Collection => actions.Collection;
}

/// <summary>
/// Action group whose own settings type is empty, e.g. the on-enter, while-active and on-exit actions of an aura.
/// </summary>
public sealed class ComplexAuraAction : ComplexAuraAction<EmptyAuraActionProperties>
{
}
