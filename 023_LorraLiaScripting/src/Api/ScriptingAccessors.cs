using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Api;

/// <summary>
/// The item whose variables a script reads: the item itself when it holds variables, an aura's model, a behavior
/// tree's blackboard.
/// </summary>
internal static class ScriptingAccessors
{
    public static IHasVariables VariablesOf(object item)
    {
        return item switch
        {
            IHasVariables variables => variables,
            IAura { Model: IHasVariables variables } => variables,
            IBehaviorTree tree => new BehaviorTreeAccessor(tree),
            _ => throw new NotSupportedException($"{item} holds no variables")
        };
    }
}

/// <summary>
/// Script view of an aura: its state and lists come from the aura and its model; running it runs the actions
/// it runs on entering, one after another.
/// </summary>
internal sealed class AuraAccessor : DisposableReactiveObject, IAuraAccessor
{
    private readonly IAura aura;

    public AuraAccessor(IAura aura)
    {
        this.aura = aura ?? throw new ArgumentNullException(nameof(aura));
    }

    public string Id => aura.Id;
    public string Name => aura.Name;
    public string FullPath => aura.FullPath;
    public string Path => aura.Path;
    public bool? IsActive => aura.IsActive;
    public bool IsEnabled => aura.IsEnabled;
    public DateTime CreatedAt => (aura as IHasTimestamp)?.CreatedAt ?? default;

    public bool IsArchived
    {
        get => aura.IsArchived;
        set => aura.IsArchived = value;
    }

    public IHierarchicalSourceCache<AuraVariable, string> Variables => ScriptingAccessors.VariablesOf(aura).Variables;

    public object this[string key]
    {
        get => ScriptingAccessors.VariablesOf(aura)[key];
        set => ScriptingAccessors.VariablesOf(aura)[key] = value;
    }

    public IObservableList<IAuraTrigger> EnablingConditions => aura.EnablingConditions;
    public IObservableList<IAuraOverlay> Overlays => aura.Model.Overlays;
    public IObservableList<IAuraTrigger> Triggers => aura.Model.Triggers;
    public IObservableList<IAuraAction> OnEnterActions => aura.Model.OnEnterActions;
    public IObservableList<IAuraAction> WhileActiveActions => aura.Model.WhileActiveActions;
    public IObservableList<IAuraAction> OnExitActions => aura.Model.OnExitActions;

    public void Execute(CancellationToken cancellationToken = default)
    {
        ExecuteAsync(cancellationToken).GetAwaiter().GetResult();
    }

    public async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        foreach (var action in OnEnterActions.Items.ToArray())
        {
            await action.ExecuteAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    public override string ToString() => $"Aura {FullPath}";
}

internal sealed class FolderAccessor : DisposableReactiveObject, IFolderAccessor
{
    private readonly IFolder folder;

    public FolderAccessor(IFolder folder)
    {
        this.folder = folder ?? throw new ArgumentNullException(nameof(folder));
    }

    public string Id => folder.Id;
    public string Name => folder.Name;
    public string FullPath => folder.FullPath;
    public string Path => folder.Path;
    public DateTime CreatedAt => folder.CreatedAt;
    public int Depth => folder.Depth;
    public IObservableList<IAuraTrigger> EnablingConditions => folder.EnablingConditions;

    public bool IsExpanded
    {
        get => folder.IsExpanded;
        set => folder.IsExpanded = value;
    }

    public IHierarchicalSourceCache<AuraVariable, string> Variables => ScriptingAccessors.VariablesOf(folder).Variables;

    public object this[string key]
    {
        get => ScriptingAccessors.VariablesOf(folder)[key];
        set => ScriptingAccessors.VariablesOf(folder)[key] = value;
    }

    public override string ToString() => $"Folder {FullPath}";
}

/// <summary>
/// Script view of a behavior tree: its variables are those of its blackboard; a tick runs the tree once.
/// </summary>
internal class BehaviorTreeAccessor : DisposableReactiveObject, IBehaviorTreeAccessor, IHasVariables
{
    public BehaviorTreeAccessor(IBehaviorTree tree)
    {
        Tree = tree ?? throw new ArgumentNullException(nameof(tree));
    }

    protected IBehaviorTree Tree { get; }

    public string Id => Tree.Id;
    public string Name => Tree.Name;
    public string FullPath => Tree.FullPath;
    public string Path => Tree.Path;
    public IBehaviorTreeBlackboard Blackboard => Tree.BehaviorTreeRoot?.Blackboard ?? throw new InvalidOperationException($"Behavior tree {FullPath} has no blackboard");
    public IBehaviorTreeSession Session => Tree.BehaviorTreeRoot?.Session;
    public IHierarchicalSourceCache<AuraVariable, string> Variables => Blackboard.Variables;

    public object this[string key]
    {
        get => Blackboard[key];
        set => Blackboard[key] = value;
    }

    public Task<NodeStatus> TickAsync(CancellationToken cancellationToken = default)
    {
        return Tree.Tick(cancellationToken);
    }

    public NodeStatus Tick(CancellationToken cancellationToken = default)
    {
        return TickAsync(cancellationToken).GetAwaiter().GetResult();
    }

    public override string ToString() => $"Behavior tree {FullPath}";
}

/// <summary>
/// Script view of a tree run as a macro: one run is one tick of the whole tree.
/// </summary>
internal sealed class MacroAccessor : BehaviorTreeAccessor, IMacroAccessor
{
    public MacroAccessor(IBehaviorTree tree) : base(tree)
    {
    }

    public Task<NodeStatus> ExecuteAsync(CancellationToken cancellationToken = default)
    {
        return TickAsync(cancellationToken);
    }

    public NodeStatus Execute(CancellationToken cancellationToken = default)
    {
        return Tick(cancellationToken);
    }

    public override string ToString() => $"Macro {FullPath}";
}
