using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Modularity;

namespace LorraLia.UI.Prism.Modularity;

/// <summary>
/// Saved list of triggers and the way their states are combined, e.g. the enabling conditions of
/// an item.
/// </summary>
public sealed record AuraTriggerListConfig : IPoeEyeConfigVersioned
{
    public AuraEvaluatorConditionType TriggersConditionType { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] TriggerProperties { get; set; }

    public int Version { get; set; }
}
