/*
 * Partial action node named "Execute Script" exposing a get-only ReplScript<object> marked as an
 * aura property.
 */
using LorraLia.Repl;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Execute Script")]
public sealed partial class ExecuteScriptNode : ActionNode<ExecuteScriptNodeProperties>
{
    [AuraProperty]
    public ReplScript<object> Script { get; }
}
