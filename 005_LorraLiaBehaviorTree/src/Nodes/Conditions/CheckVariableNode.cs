/*
 * Defines a condition node for checking a variable, holding an optional script as its only
 * AuraProperty.
 */
using LorraLia.Repl;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Check Variable")]
public sealed partial class CheckVariableNode : ConditionNode<CheckVariableNodeProperties>
{
    [AuraProperty]
    public IAuraScript? Script { get; }
}
