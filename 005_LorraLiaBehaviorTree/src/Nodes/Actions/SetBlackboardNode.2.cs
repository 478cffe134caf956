/*
 * Action node that writes a blackboard variable. It carries the variable's name and a script, and
 * both are marked as aura properties.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Repl;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Set Blackboard")]
public sealed class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
{
    [AuraProperty]
    public string? VariableName { get; set; }

    [AuraProperty]
    public IAuraScript? Script { get; }
}
