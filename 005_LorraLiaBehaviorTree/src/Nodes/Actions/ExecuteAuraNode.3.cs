/*
 * Action node that executes its linked auras. Its repeat count and strategy are stored in its
 * Configuration object.
 */
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Execute Aura")]
public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }

    /// <summary>
    /// Reads and writes pass straight through to Configuration, so the node keeps no separate copy
    /// of the value.
    /// </summary>
    public int Times
    {
        get => Configuration.Times;
        set => Configuration.Times = value;
    }

    [AuraProperty]
    public ExecuteAuraStrategy Strategy
    {
        get => Configuration.Strategy;
        set => Configuration.Strategy = value;
    }
}
