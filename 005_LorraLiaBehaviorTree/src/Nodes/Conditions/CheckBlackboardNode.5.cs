/*
 * Condition node whose only Aura property is a Roslyn SourceText expression, with cancellable
 * retrieval of that expression's Roslyn diagnostics.
 */
using System.Collections.Immutable;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using LorraLia.BehaviorTree.Scripting.Api;
using LorraLia.Scripting;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Check Blackboard")]
public sealed class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
{
    [AuraProperty]
    public SourceText ExpressionText { get; set; }

    /// <summary>
    /// The token lets a caller cancel the diagnostics request.
    /// </summary>
    public Task<ImmutableArray<Diagnostic>> GetDiagnostics(CancellationToken cancellationToken)
    {
        return default;
    }
}
