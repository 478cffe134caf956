using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Model;
using ReactiveUI;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

internal static class ConditionResults
{
    /// <summary>
    /// A condition holds when its check gives true.
    /// </summary>
    public static NodeStatus ToStatus(object result) => result is true ? NodeStatus.Success : NodeStatus.Failure;

    /// <summary>
    /// Runs the script over the node's context with the tree's blackboard; no script means the condition does not hold.
    /// </summary>
    public static async Task<NodeStatus> Check(IAuraScript script, IUnityContainer container, IEyeContext context, IBehaviorTreeBlackboard blackboard, CancellationToken cancellationToken)
    {
        return script == null ? NodeStatus.Failure : ToStatus(await script.RunWithBlackboard(container, context, blackboard, cancellationToken));
    }
}

public sealed partial class AuraIsActiveNode
{
    protected override void VisitLoad(AuraIsActiveNodeProperties source)
    {
        base.VisitLoad(source);
        if (LinkedAuras != null && source.EvaluatorProperties != null)
        {
            LinkedAuras.Properties = source.EvaluatorProperties;
        }
    }

    protected override void VisitSave(AuraIsActiveNodeProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = LinkedAuras?.Properties ?? target.EvaluatorProperties;
    }

    /// <summary>
    /// Holds while the linked auras are active (as their evaluator combines them).
    /// </summary>
    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken)
    {
        return Task.FromResult(ConditionResults.ToStatus(LinkedAuras?.IsActive));
    }
}

public sealed partial class CheckIsActiveNode
{
    protected override void VisitLoad(CheckIsActiveNodeProperties source)
    {
        base.VisitLoad(source);
        IsInverted = source.IsInverted;
    }

    protected override void VisitSave(CheckIsActiveNodeProperties target)
    {
        base.VisitSave(target);
        target.IsInverted = IsInverted;
    }

    /// <summary>
    /// Holds while the aura the tree runs in is active, or, inverted, while it is not; an unknown
    /// state never holds.
    /// </summary>
    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken)
    {
        var isActive = IsActive;
        return Task.FromResult(isActive == null ? NodeStatus.Failure : ConditionResults.ToStatus(isActive.Value != IsInverted));
    }
}

public sealed partial class CheckBlackboardNode
{
    private readonly IEyeProjectSerializer projectSerializer;

    public CheckBlackboardNode(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.CreateExpressionScript().AddTo(Anchors);
    }

    protected override void VisitLoad(CheckBlackboardNodeProperties source)
    {
        base.VisitLoad(source);
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
    }

    protected override void VisitSave(CheckBlackboardNodeProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
    }

    /// <summary>
    /// Holds when the script, run against the blackboard, returns true.
    /// </summary>
    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken)
    {
        return ConditionResults.Check(Script, Container, Context, Blackboard, cancellationToken);
    }
}

public sealed partial class CheckVariableNode
{
    private readonly IEyeProjectSerializer projectSerializer;

    public CheckVariableNode(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.CreateExpressionScript().AddTo(Anchors);
    }

    protected override void VisitLoad(CheckVariableNodeProperties source)
    {
        base.VisitLoad(source);
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
    }

    protected override void VisitSave(CheckVariableNodeProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
    }

    /// <summary>
    /// Holds when the script testing the variable returns true.
    /// </summary>
    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken)
    {
        return ConditionResults.Check(Script, Container, Context, Blackboard, cancellationToken);
    }
}

public sealed partial class ExecuteScriptNode
{
    private readonly IEyeProjectSerializer projectSerializer;

    /// <summary>
    /// The script runs through the aura script runner, over the context of the tree the node is in.
    /// </summary>
    public ExecuteScriptNode(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.Create<AuraScriptSandbox>().AddTo(Anchors);
        var scriptRunner = new AuraScriptRunner<AuraScriptSandbox>(Script, container).AddTo(Anchors);
        ScriptRunner = scriptRunner;
        LoggingEvents = scriptRunner.LoggingEvents;
        this.WhenAnyValue(x => x.Context).Subscribe(x => scriptRunner.Context = x).AddTo(Anchors);
        // An edit of the script in the node's editor (its source or files) is a change of the node, so its tree is saved.
        RaisePropertiesWhen(Script.WhenAnyProperty(x => x.SourceCode, x => x.Projects));
    }

    protected override void VisitLoad(ExecuteScriptNodeProperties source)
    {
        base.VisitLoad(source);
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
    }

    protected override void VisitSave(ExecuteScriptNodeProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
    }

    /// <summary>
    /// Holds when the script project returns true; fails when no runner is set up.
    /// </summary>
    protected override async Task<NodeStatus> TickCondition(CancellationToken cancellationToken)
    {
        return ScriptRunner == null ? NodeStatus.Failure : ConditionResults.ToStatus(await ScriptRunner.Run<object>(cancellationToken));
    }
}
