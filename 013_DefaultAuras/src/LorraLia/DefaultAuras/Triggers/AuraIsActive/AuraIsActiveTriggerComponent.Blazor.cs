/*
 * Editor view for an aura-is-active trigger, listing the known evaluator operation modes with
 * descriptions.
 */
namespace LorraLia.DefaultAuras.Triggers.AuraIsActive;

[BlazorView(DataContextType = typeof(AuraIsActiveTrigger))]
public partial class AuraIsActiveTriggerComponent : BlazorReactiveComponent
{
    public TordaLor.Scaffolding.WPF.EnumHelper.EnumValueWithDescription<AuraEvaluatorOperationMode>[] KnownModes { get; }
}
