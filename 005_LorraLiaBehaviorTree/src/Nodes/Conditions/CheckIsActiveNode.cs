/*
 * Defines a condition node that reads whether its context is active, with an invertible flag.
 */
using System.Reactive.Linq;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Is Active")]
public sealed partial class CheckIsActiveNode : ConditionNode<CheckIsActiveNodeProperties>
{
    /// <summary>
    /// Null when Context is not an IAuraContext.
    /// </summary>
    public bool? IsActive => (Context as IAuraContext)?.IsActive;

    [AuraProperty]
    public bool IsInverted { get; set; }
}
