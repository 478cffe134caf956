/*
 * A repeat macro node that exposes a repeat count, an execution mode and a tick period as Aura
 * properties, and holds condition and body block nodes; it allows two outputs.
 */
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro;

[AuraEntity(Name = "Repeat", Category = "Macro")]
public sealed partial class MacroRepeatNode : MacroNode<MacroRepeatNodeProperties>, IControlFlowNode
{
    public override int MaxOutputs => 2;

    [AuraProperty]
    public int RepeatCount { get; set; }

    [AuraProperty]
    public BTExecutionMode ExecutionMode { get; set; }

    [AuraProperty]
    public RandomTimeSpan TickPeriod { get; set; }

    public MacroBlockNode ConditionNode { get; }

    public MacroBlockNode BodyNode { get; }

    public override bool CanBecomeParent()
    {
        // Once the node has any child it refuses to become a parent; otherwise the base rule
        // decides.
        if (Children.Count > 0)
        {
            return false;
        }

        return base.CanBecomeParent();
    }
}
