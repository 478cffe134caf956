/*
 * Action node tagged "Set Blackboard" whose two AuraProperty members are a settable variable name
 * and a getter-only IAuraScript.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Repl;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Set Blackboard")]
public sealed partial class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
{
    [AuraProperty]
    public string VariableName { get; set; }
    [AuraProperty]
    public IAuraScript Script { get; }
}
