/*
 * Action node tagged as the AuraEntity "Run Aura" that exposes its linked auras through
 * IHasLinkedAuras, along with a settable Times count and a Strategy.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Run Aura")]
public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
    public int Times { get; set; }
    /// <summary>
    /// Only Strategy carries AuraProperty; Times is a plain settable property.
    /// </summary>
    [AuraProperty]
    public ExecuteAuraStrategy Strategy { get; set; }
}
