/*
 * Trigger whose state comes from a list of child triggers that it owns and exposes as a list. It
 * re-evaluates the chosen condition over the children's IsActive values whenever the list, a
 * child's IsActive or the condition type changes, and passes each distinct result to OnTrigger on
 * the trigger scheduler. Minimizing it marks every current child as ignored, and IsReady tracks
 * whether any children exist. It also returns a half-second minimum delay for changes to its
 * IsActive.
 */
using System.Collections;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.Shared.Triggers;

[PublicAPI]
public abstract class ComplexAuraTrigger<T> : LegacyAuraTriggerBase<T>, IComplexAuraTrigger
    where T : class, IAuraTriggerProperties, new()
{
    /// <summary>
    /// Holds the child triggers. The list is disposed with Anchors, and the list members below
    /// forward to it.
    /// </summary>
    private readonly SourceListEx<IAuraTrigger> inputTriggers = new();

    protected ComplexAuraTrigger()
    {
        inputTriggers.AddTo(Anchors);

        this.WhenAnyProperty(x => x.IsMinimized)
            .SubscribeSafe(_ =>
            {
                // Only children present when IsMinimized changes are updated; a child added later
                // keeps its own IsIgnored.
                foreach (var child in inputTriggers.Items)
                {
                    child.IsIgnored = IsMinimized;
                }
            }, Log.HandleUiException)
            .AddTo(Anchors);

        // Re-evaluates on list changes, any child's IsActive change, or a new condition type. A new child's
        // changes are watched before the list change is evaluated, so a change in between is not missed.
        Observable.Merge(
                inputTriggers.Connect().MergeMany(x => x.WhenAnyProperty(y => y.IsActive)).Select(_ => Unit.Default),
                inputTriggers.Connect().Select(_ => Unit.Default),
                this.WhenAnyProperty(x => x.ConditionType).Select(_ => Unit.Default))
            .Select(_ => EvaluateCondition())
            .DistinctUntilChanged()
            .ObserveOn(TriggerScheduler)
            .SubscribeSafe(x => OnTrigger(x), Log.HandleUiException)
            .AddTo(Anchors);

        // StartWith seeds IsReady from the current count, so it has a value before any count
        // change is reported.
        inputTriggers.CountChanged
            .Select(x => x > 0)
            .StartWith(inputTriggers.Count > 0)
            .Subscribe(x => IsReady = x)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public AuraEvaluatorConditionType ConditionType { get; set; }

    public bool IsReady { get; private set; }

    public IObservable<IChangeSet<IAuraTrigger>> Connect(Func<IAuraTrigger, bool> predicate = null)
    {
        // A null predicate observes the whole list; otherwise only matching children are observed,
        // and Preview below follows the same rule.
        if (predicate != null)
        {
            return inputTriggers.Connect(predicate);
        }

        return inputTriggers.Connect();
    }

    public IObservable<IChangeSet<IAuraTrigger>> Preview(Func<IAuraTrigger, bool> predicate = null)
    {
        if (predicate != null)
        {
            return inputTriggers.Preview(predicate);
        }

        return inputTriggers.Preview();
    }

    public IObservable<int> CountChanged => inputTriggers.CountChanged;

    public IReadOnlyList<IAuraTrigger> Items => inputTriggers.Items;

    public int Count => inputTriggers.Count;

    public void Add(IAuraTrigger trigger)
    {
        inputTriggers.Add(trigger);
    }

    public bool Remove(IAuraTrigger trigger)
    {
        return inputTriggers.Remove(trigger);
    }

    public void Edit(Action<IExtendedList<IAuraTrigger>> updateAction)
    {
        inputTriggers.Edit(updateAction);
    }

    /// <summary>
    /// Even with zero timeouts, a change to IsActive waits at least 0.5s.
    /// </summary>
    protected override TimeSpan GetMinIsActiveDelay() => 0.5.Seconds();

    public IEnumerator<IAuraTrigger> GetEnumerator()
    {
        return inputTriggers.Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged
    {
        // Subscriptions go straight to the read-only collection view of the child list.
        add => Collection.CollectionChanged += value;
        remove => Collection.CollectionChanged -= value;
    }

    public IReadOnlyObservableCollection<IAuraTrigger> Collection => inputTriggers.Collection;

    private bool EvaluateCondition()
    {
        // A child counts as active only when its IsActive is true; false and null both count as
        // inactive. Example: children that are true and null give [true, false], so AllActive is
        // false, AnyActive true and AllInactive false. With no children every condition is false,
        // and an unknown ConditionType throws.
        var values = inputTriggers.Items.Select(x => x.IsActive == true).ToArray();
        return ConditionType switch
        {
            AuraEvaluatorConditionType.AllActive => values.Length > 0 && values.All(x => x),
            AuraEvaluatorConditionType.AnyActive => values.Any(x => x),
            AuraEvaluatorConditionType.AllInactive => values.Length > 0 && values.All(x => !x),
            _ => throw new ArgumentOutOfRangeException(nameof(ConditionType), ConditionType, "Unsupported condition type")
        };
    }
}
