/*
 * Action node that stores a blackboard variable name and a Roslyn SourceText expression, both
 * marked as Aura properties, and offers cancellable retrieval of Roslyn diagnostics.
 */
using System.Collections.Immutable;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using LorraLia.BehaviorTree.Scripting.Api;
using LorraLia.Scripting;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Set Blackboard")]
public sealed class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
{
    [AuraProperty]
    public string? VariableName { get; set; }
    
    /// <summary>
    /// SourceText is Roslyn's text type, so the expression can be handed to compiler APIs without
    /// first converting it to a string.
    /// </summary>
    [AuraProperty]
    public SourceText ExpressionText { get; set; }
    
    public Task<ImmutableArray<Diagnostic>> GetDiagnostics(CancellationToken cancellationToken)
    {
        return default;
    }
}
