/*
 * Action node named "Set Blackboard" with two aura properties: a settable variable name and a
 * get-only ReplScript<object>.
 */
using LorraLia.Repl;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Set Blackboard")]
public sealed class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
{
    [AuraProperty]
    public string VariableName { get; set; }
    
    [AuraProperty]
    public ReplScript<object> Script { get; }
}
