using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive;

/// <summary>
/// Trigger state follows the combined state of the linked auras.
/// </summary>
internal sealed class AuraIsActiveTrigger : LegacyAuraTriggerBase<AuraIsActiveTriggerProperties>, IAuraIsActiveTrigger
{
    public AuraIsActiveTrigger(IAuraListStateEvaluator linkedAuras)
    {
        LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);

        linkedAuras
            .WhenAnyValue(x => x.IsActive)
            .Subscribe(OnTrigger)
            .AddTo(Anchors);
    }

    public IAuraListStateEvaluator LinkedAuras { get; }

    protected override void VisitLoad(AuraIsActiveTriggerProperties source)
    {
        base.VisitLoad(source);
        LinkedAuras.Properties = source.EvaluatorProperties;
    }

    protected override void VisitSave(AuraIsActiveTriggerProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = LinkedAuras.Properties;
    }
}
