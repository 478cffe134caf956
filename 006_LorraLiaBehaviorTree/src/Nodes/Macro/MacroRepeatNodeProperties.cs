/*
 * Macro repeat node settings, adding a repeat count, an execution mode and a tick period.
 */
using System.Collections.Immutable;
using LorraLia.Shared.Model;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Macro;

public sealed record MacroRepeatNodeProperties : BTMacroNodePropertiesBase
{
    public int RepeatCount { get; set; }
    
    public BTExecutionMode Mode { get; set; }
    
    public TimePeriodProperties TickPeriod { get; set; }

    /// <summary>
    /// Overrides the inherited Version as a settable property.
    /// </summary>
    public override int Version { get; set; }
}
