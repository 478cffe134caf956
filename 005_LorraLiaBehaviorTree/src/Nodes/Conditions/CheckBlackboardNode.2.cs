/*
 * Condition node that checks the blackboard through a script exposed as an aura property. The
 * property has only a getter, so outside code cannot replace it.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Repl;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Check Blackboard")]
public sealed class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
{
    [AuraProperty]
    public IAuraScript? Script { get; }
}
