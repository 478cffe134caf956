/*
 * Condition node that checks whether auras are active, using the list evaluator of the auras
 * linked to it.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared.Services;
using TordaLor.Bindings;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Aura Is Active")]
public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
