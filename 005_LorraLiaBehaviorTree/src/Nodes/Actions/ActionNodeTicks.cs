using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed partial class ExecuteAuraNode
{
    protected override void VisitLoad(ExecuteAuraNodeProperties source)
    {
        base.VisitLoad(source);
        Strategy = source.Strategy;
        if (LinkedAuras != null && source.EvaluatorProperties != null)
        {
            LinkedAuras.Properties = source.EvaluatorProperties;
        }
    }

    protected override void VisitSave(ExecuteAuraNodeProperties target)
    {
        base.VisitSave(target);
        target.Strategy = Strategy;
        target.EvaluatorProperties = LinkedAuras?.Properties ?? target.EvaluatorProperties;
    }

    /// <summary>
    /// Runs the on-enter actions of the linked auras Times times (at least once): all of them in
    /// order, or one picked at random with the Random strategy. Fails when no aura is linked.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var actions = (LinkedAuras?.AurasById.Items ?? Enumerable.Empty<IAura>())
            .SelectMany(x => x.Model?.OnEnterActions ?? Enumerable.Empty<IAuraAction>())
            .ToArray();
        if (actions.Length == 0)
        {
            return NodeStatus.Failure;
        }

        for (var run = 0; run < Math.Max(1, Times); run++)
        {
            var toRun = Strategy == ExecuteAuraStrategy.Random ? new[] { actions[Random.Shared.Next(actions.Length)] } : actions;
            foreach (var action in toRun)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await action.ExecuteAsync(cancellationToken);
            }
        }

        return NodeStatus.Success;
    }
}

public sealed partial class ExecuteTreeNode
{
    protected override void VisitLoad(ExecuteTreeNodeProperties source)
    {
        base.VisitLoad(source);
        if (LinkedAuras != null && source.EvaluatorProperties != null)
        {
            LinkedAuras.Properties = source.EvaluatorProperties;
        }
    }

    protected override void VisitSave(ExecuteTreeNodeProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = LinkedAuras?.Properties ?? target.EvaluatorProperties;
    }

    /// <summary>
    /// Ticks the linked tree once and reports its status; fails when no tree is linked.
    /// </summary>
    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var tree = LinkedBehaviorTree;
        return tree == null ? Task.FromResult(NodeStatus.Failure) : tree.Tick(cancellationToken);
    }
}

public sealed partial class ExecuteMacroNode
{
    protected override void VisitLoad(ExecuteMacroNodeProperties source)
    {
        base.VisitLoad(source);
        if (LinkedAuras != null && source.EvaluatorProperties != null)
        {
            LinkedAuras.Properties = source.EvaluatorProperties;
        }
    }

    protected override void VisitSave(ExecuteMacroNodeProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = LinkedAuras?.Properties ?? target.EvaluatorProperties;
    }

    /// <summary>
    /// A macro runs to its end within one tick: the linked tree is ticked until it stops running.
    /// Fails when no macro is linked.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var macro = LinkedBehaviorTree;
        if (macro == null)
        {
            return NodeStatus.Failure;
        }

        NodeStatus status;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            status = await macro.Tick(cancellationToken);
        } while (status == NodeStatus.Running);

        return status;
    }
}

public sealed partial class ExecuteScriptNode
{
    /// <summary>
    /// The script's source is that of the saved project's script file; it is saved back as that file.
    /// </summary>
    public ExecuteScriptNode()
    {
        Script = new ReplScript<object>().AddTo(Anchors);
    }

    protected override void VisitLoad(ExecuteScriptNodeProperties source)
    {
        base.VisitLoad(source);
        Script.SourceCode = SourceText.From(source.ProjectProperties.GetScriptSource());
    }

    protected override void VisitSave(ExecuteScriptNodeProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = new EyeProjectProperties
        {
            Files = new[] { new EyeProjectFile { Name = EyeProjectSerializer.ScriptFileName, Path = EyeProjectSerializer.ScriptFileName, Content = Script.SourceCode?.ToString() } }
        };
    }

    /// <summary>
    /// Runs the script; fails when there is no script.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        if (Script == null)
        {
            return NodeStatus.Failure;
        }

        await Script.Execute(cancellationToken: cancellationToken);
        return NodeStatus.Success;
    }
}

public sealed partial class SetBlackboardNode
{
    private readonly IEyeProjectSerializer projectSerializer;

    public SetBlackboardNode(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.CreateExpressionScript().AddTo(Anchors);
    }

    protected override void VisitLoad(SetBlackboardNodeProperties source)
    {
        base.VisitLoad(source);
        VariableName = source.VariableName;
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
    }

    protected override void VisitSave(SetBlackboardNodeProperties target)
    {
        base.VisitSave(target);
        target.VariableName = VariableName;
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
    }

    /// <summary>
    /// Runs the script and stores what it returns in the blackboard under VariableName.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        if (Script == null || Blackboard == null || string.IsNullOrEmpty(VariableName))
        {
            return NodeStatus.Failure;
        }

        var value = await Script.RunWithBlackboard(Container, Context, Blackboard, cancellationToken);
        Blackboard.AddOrUpdate(VariableName, value);
        return NodeStatus.Success;
    }
}

public sealed partial class SetVariableNode
{
    private readonly IEyeProjectSerializer projectSerializer;

    public SetVariableNode(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.CreateExpressionScript().AddTo(Anchors);
    }

    protected override void VisitLoad(SetVariableNodeProperties source)
    {
        base.VisitLoad(source);
        VariableName = source.VariableName;
        VariableScope = source.VariableScope;
        VariableType = source.VariableType;
        LiteralVariableValueAsString = source.VariableValueAsString;
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
    }

    protected override void VisitSave(SetVariableNodeProperties target)
    {
        base.VisitSave(target);
        target.VariableName = VariableName;
        target.VariableScope = VariableScope;
        target.VariableType = VariableType;
        target.VariableValueAsString = LiteralVariableValueAsString;
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
    }

    /// <summary>
    /// Writes the value chosen by EditorType (the literal text converted to VariableType, another
    /// variable, or what the script returns) into VariableName of VariableScope: the tree's own
    /// blackboard for Local, the blackboard of the tree's root for Global.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var target = GetVariables(VariableScope);
        if (target == null || string.IsNullOrEmpty(VariableName))
        {
            return NodeStatus.Failure;
        }

        object value;
        switch (EditorType)
        {
            case BTScriptVariableEditorType.Literal:
                value = ConvertLiteral(LiteralVariableValueAsString, VariableType);
                break;
            case BTScriptVariableEditorType.Variable:
                var source = GetVariables(OtherVariableScope);
                if (source == null || string.IsNullOrEmpty(OtherVariableName) || !source.TryGetValue<object>(OtherVariableName, out value))
                {
                    return NodeStatus.Failure;
                }

                break;
            case BTScriptVariableEditorType.CustomCode when Script != null:
                value = await Script.RunWithBlackboard(Container, Context, Blackboard, cancellationToken);
                break;
            default:
                return NodeStatus.Failure;
        }

        target.AddOrUpdate(VariableName, value);
        return NodeStatus.Success;
    }

    private IVariablesAccessor GetVariables(BTScriptVariableScope scope)
    {
        return scope == BTScriptVariableScope.Global ? Root?.Blackboard ?? Blackboard : Blackboard;
    }

    private static object ConvertLiteral(string text, BTScriptVariableType type)
    {
        return type switch
        {
            BTScriptVariableType.Boolean => bool.Parse(text),
            BTScriptVariableType.Integer => int.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
            BTScriptVariableType.Float => double.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
            BTScriptVariableType.TimeSpan => TimeSpan.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
            BTScriptVariableType.DateTime => DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
            _ => text
        };
    }
}

public partial class WaitNode
{
    /// <summary>
    /// What is left of the current wait; zero when no wait runs.
    /// </summary>
    public TimeSpan TimeLeft => StartTimestamp == null ? TimeSpan.Zero : TimeSpan.FromTicks(Math.Max(0, (CurrentWaitDuration - GetWaitTimeLeft()).Ticks));

    /// <summary>
    /// TimeLeft as a percentage of the current wait.
    /// </summary>
    public double TimeLeftPercentage => CurrentWaitDuration <= TimeSpan.Zero ? 0 : TimeLeft / CurrentWaitDuration * 100;
}
