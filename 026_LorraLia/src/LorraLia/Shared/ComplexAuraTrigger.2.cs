/*
 * Computes a boolean trigger value from a list of child triggers, combining their IsActive states
 * according to Condition. The children live in one source list that is read through casts to
 * DynamicData's list interfaces and changed through Remove and Edit. A static binder shared by
 * every instance maps Condition to an All or Any test over the children and writes the outcome to
 * TriggerValue, with no change delay.
 */
using System.Collections.Concurrent;
using DynamicData;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace LorraLia.Shared;

public abstract class ComplexAuraTrigger<T> : AuraTriggerBase<T>, IComplexAuraTrigger
    where T : class, IAuraTriggerProperties, new()
{
    private static readonly Binder<ComplexAuraTrigger<T>> Binder = new();

    static ComplexAuraTrigger()
    {
        // With And, an empty list gives true because All holds when there are no items; Unknown
        // needs every child to report IsActive false; Or on an empty list gives false. Any other
        // Condition yields false.
        Binder.BindIf(x => x.Condition == AuraEvaluatorConditionType.And, x => x.sourceList.Collection.All(y => y.IsActive == true))
            .ElseIf(x => x.Condition == AuraEvaluatorConditionType.Unknown, x => x.sourceList.Collection.All(y => y.IsActive == false))
            .ElseIf(x => x.Condition == AuraEvaluatorConditionType.Or, x => x.sourceList.Collection.Any(y => y.IsActive == true))
            .Else(_ => false)
            .To((x, v) => x.TriggerValue = v);
    }
    
    private readonly ISourceListEx<IAuraTrigger> sourceList;
    private readonly string triggerName;
    private readonly string triggerDescription;
    private AuraEvaluatorConditionType condition;

    public override string TriggerName => triggerName;
    public override string TriggerDescription => triggerDescription;

    public IObservable<IChangeSet<IAuraTrigger>> Connect(Func<IAuraTrigger, bool>? predicate = null) => ((IObservableList<IAuraTrigger>)sourceList).Connect(predicate);

    public IObservable<IChangeSet<IAuraTrigger>> Preview(Func<IAuraTrigger, bool>? predicate = null) => ((IObservableList<IAuraTrigger>)sourceList).Preview(predicate);

    public AuraEvaluatorConditionType Condition => condition;
    public IObservable<int> CountChanged => ((IObservableList<IAuraTrigger>)sourceList).CountChanged;
    public IEnumerable<IAuraTrigger> Items => ((IObservableList<IAuraTrigger>)sourceList).Items;
    
    public IReadOnlyObservableCollection<IAuraTrigger> Collection => sourceList.Collection;

    public int Count => ((IObservableList<IAuraTrigger>)sourceList).Count;

    public bool Remove(IAuraTrigger trigger)
    {
        Guard.ArgumentNotNull(trigger, nameof(trigger));
        
        // Removing from a disposed trigger throws before the list is touched, after a null trigger
        // has already been rejected.
        base.EnsureNotDisposed();
        return ((ISourceList<IAuraTrigger>)sourceList).Remove(trigger);
    }

    public void Edit(Action<IExtendedList<IAuraTrigger>> updateAction)
    {
        ((ISourceList<IAuraTrigger>)sourceList).Edit(updateAction);
    }

    protected override TimeSpan CalculateTriggerValueChangeDelay()
    {
        // No delay is requested, so a change in the combined value is not held back.
        return TimeSpan.Zero;
    }
    
    private void CreateAndMapChildTriggers()
    {
        ((ISourceList<IAuraTrigger>)sourceList).Edit(MapSourceList);
    }

    /// <summary>
    /// Disposes each child currently in the list inside a single Edit batch; the children are not
    /// removed from the list, and with an empty list only the final debug line is logged.
    /// </summary>
    private void MapSourceList(IExtendedList<IAuraTrigger> list)
    {
        if (list.Count > 0)
        {
            Log.Debug(() => $"Mapping child triggers to parent, list: {list.Select(x => x.Id.Id).JoinStrings()}");
            
            foreach (var child in list)
            {
                Log.Debug(() => $"Disposing child {child.Id}");
                child.Dispose();
                Log.Debug(() => $"Disposed child {child.Id}");
            }
        }

        Log.Debug(() => $"Finished mapping child triggers to parent");
    }

    private IAuraContext CreateChildDataContext()
    {
        return Context;
    }
}
