using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.Default;

/// <summary>
/// Trigger whose value is the one set on it (TriggerValue) rather than one watched from a source.
/// </summary>
internal sealed class DefaultTrigger : LegacyAuraTriggerBase<DefaultTriggerProperties>, IDefaultTrigger
{
    private bool? triggerValue;

    [AuraProperty]
    public bool? TriggerValue
    {
        get => triggerValue;
        set
        {
            RaiseAndSetIfChanged(ref triggerValue, value);
            OnTrigger(value);
        }
    }

    protected override void VisitLoad(DefaultTriggerProperties source)
    {
        base.VisitLoad(source);
        TriggerValue = source.TriggerValue;
    }

    protected override void VisitSave(DefaultTriggerProperties target)
    {
        base.VisitSave(target);
        target.TriggerValue = TriggerValue;
    }
}
