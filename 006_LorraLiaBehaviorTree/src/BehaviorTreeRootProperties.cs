/*
 * Serializable settings for a tree's root: the main tree id, the tick period and the condition
 * that enables it.
 */
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree;

public sealed record BehaviorTreeRootProperties : BTNodePropertiesBase
{
    public string MainTreeId { get; set; }

    public LorraLia.Shared.Model.TimePeriodProperties TickPeriod { get; set; }

    public LorraLia.Shared.Modularity.AuraEvaluatorProperties EnablingCondition { get; set; }

    public override int Version { get; set; }
}
