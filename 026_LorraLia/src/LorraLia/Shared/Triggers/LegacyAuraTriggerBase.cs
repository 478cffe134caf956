using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Triggers;

/// <summary>
/// Trigger whose source value is pushed by the trigger itself through OnTrigger rather than
/// built as an observable; the value then goes through the delays of AuraTriggerBase.
/// </summary>
public abstract class LegacyAuraTriggerBase<TAuraProperties> : AuraTriggerBase<TAuraProperties>
    where TAuraProperties : class, IAuraTriggerProperties, new()
{
    private readonly BehaviorSubject<bool?> triggerValue = new(null);

    protected LegacyAuraTriggerBase()
    {
        triggerValue.AddTo(Anchors);
    }

    protected void OnTrigger(bool? value)
    {
        triggerValue.OnNext(value);
    }

    protected override IObservable<Annotated<bool?>> CreateTriggerEventSource()
    {
        return triggerValue.Select(x => new Annotated<bool?>(x));
    }
}
