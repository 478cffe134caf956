using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using AntDesign;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

/// <summary>
/// The editor of one behavior-tree root: the tree shown (SelectedBehaviorTree), the selected nodes, the node kinds
/// that can be added (the [AuraEntity] nodes the parts register at the start) and the commands of the toolbar. Nodes
/// are added to and removed from the root's trees, so every change reaches the tree's saved properties.
/// The commands that need the node-graph canvas, a file dialog, the clipboard, a second window or an edit history
/// (zoom, arrange, load/save to file, copy/paste, documentation, popouts, undo/redo, macros) fail with
/// NotSupportedException: this program has none of those hosts yet.
/// </summary>
public sealed class ReactiveBehaviorTreeEditorViewModel : DisposableReactiveObject, IReactiveBehaviorTreeEditor
{
    private readonly IEyeEntityFactory entityFactory;
    private readonly SourceCache<IBTNode, BTNodeId> selectedNodes = new(x => x.NodeId);
    private readonly SourceList<AuraEntityDescriptor> knownNodes = new();
    private readonly SourceList<INode> templateNodes = new();
    private readonly SourceList<INode> sharedNodes = new();
    private readonly Subject<NotificationConfig> notifications = new();
    private readonly Subject<AntConfirmRequest> confirmRequests = new();
    private IBehaviorTreeRootNode root;
    private IBehaviorTreeNode selectedBehaviorTree;
    private IBTNode selectedNode;
    private IBTNode maximizedNode;
    private bool showNodesToolbar = true;
    private bool showEditor = true;

    public ReactiveBehaviorTreeEditorViewModel(IEyeEntityFactory entityFactory, IEyeSharedServices sharedServices)
    {
        this.entityFactory = entityFactory;
        HasAlphaAccess = sharedServices.HasAlphaAccess;
        selectedNodes.AddTo(Anchors);
        SelectedNodes = selectedNodes.AsObservableCache().AddTo(Anchors);
        KnownNodes = knownNodes.AsObservableList().AddTo(Anchors);
        TemplateNodes = templateNodes.AsObservableList().AddTo(Anchors);
        SharedNodes = sharedNodes.AsObservableList().AddTo(Anchors);
        knownNodes.AddRange(sharedServices.AuraObjectFactory.ModelTypes
            .Where(x => !x.IsAbstract && typeof(INode).IsAssignableFrom(x) && x.IsDefined(typeof(AuraEntityAttribute), inherit: false))
            .Where(x => x != typeof(BehaviorTreeRootNode) && x != typeof(BehaviorTreeNode))
            .Select(x => new AuraEntityDescriptor
            {
                Name = x.GetCustomAttribute<AuraEntityAttribute>()!.Name,
                Category = x.GetCustomAttribute<AuraEntityAttribute>()!.Category,
                ModelType = x,
                PropertiesType = x.GetInterfaces()
                    .Where(y => y.IsGenericType && y.GetGenericTypeDefinition() == typeof(IAuraObject<>))
                    .Select(y => y.GetGenericArguments()[0])
                    .First()
            })
            .OrderBy(x => x.Category)
            .ThenBy(x => x.Name));

        ZoomCommand = NotSupported("Zoom needs the node-graph canvas");
        ArrangeCommand = NotSupported("Arranging needs the node-graph canvas");
        LoadFromFileCommand = NotSupported("Loading from a file needs a file dialog");
        SaveToFileCommand = NotSupported("Saving to a file needs a file dialog");
        CopySelectedToClipboardCommand = NotSupported("Copying needs the clipboard");
        PasteFromClipboard = NotSupported("Pasting needs the clipboard");
        ShowDocumentationCommand = NotSupported("The documentation needs a browser");
        PopoutCommand = NotSupported("A popout needs a second window");
        PopoutNodeEditorCommand = CommandWrapper.Create<IBTNode>(PopoutNodeEditor).AddTo(Anchors);
        UndoCommand = NotSupported("Undo needs an edit history");
        RedoCommand = NotSupported("Redo needs an edit history");
        AddNewMacroCommand = NotSupported("Macros need the macro editor");

        SelectAllCommand = CommandWrapper.Create(() => SelectNodes(SelectedBehaviorTree?.FlattenChildren.Items.ToArray() ?? Array.Empty<IBTNode>())).AddTo(Anchors);
        ResetSelectionCommand = CommandWrapper.Create(ResetSelection).AddTo(Anchors);
        CloneSelectedCommand = CommandWrapper.Create(CloneSelected).AddTo(Anchors);
        RunSelectedCommand = CommandWrapper.Create(() => SelectedNode?.Tick(default) ?? Task.CompletedTask).AddTo(Anchors);
        RunTreeCommand = CommandWrapper.Create(() => Root?.Tick(default) ?? Task.CompletedTask).AddTo(Anchors);
        DeleteSelectedCommand = CommandWrapper.Create(DeleteSelected).AddTo(Anchors);
        UnloadCommand = CommandWrapper.Create(() => Root = null).AddTo(Anchors);
        AddNewTreeCommand = CommandWrapper.Create(AddNewTree).AddTo(Anchors);
        DeleteTreeCommand = CommandWrapper.Create(DeleteTree).AddTo(Anchors);
        AddNewNodeCommand = CommandWrapper.Create<object>(x => AddNewNode(x as IBTNodeProperties ?? (IBTNodeProperties) Activator.CreateInstance(((AuraEntityDescriptor) x).PropertiesType))).AddTo(Anchors);
        MoveNodeUpCommand = CommandWrapper.Create<IBTNode>(x => MoveAmongSiblings(x, -1)).AddTo(Anchors);
        MoveNodeDownCommand = CommandWrapper.Create<IBTNode>(x => MoveAmongSiblings(x, +1)).AddTo(Anchors);
        MoveNodeLeftCommand = CommandWrapper.Create<IBTNode>(MoveNodeLeft).AddTo(Anchors);
        MoveNodeRightCommand = CommandWrapper.Create<IBTNode>(MoveNodeRight).AddTo(Anchors);
        ToggleNodeEditorMaximizeCommand = CommandWrapper.Create<IBTNode>(ToggleNodeEditorMaximize).AddTo(Anchors);
        ExitNodeEditorMaximizeCommand = CommandWrapper.Create(ExitNodeEditorMaximize).AddTo(Anchors);
    }

    public bool ShowNodesToolbar
    {
        get => showNodesToolbar;
        set => RaiseAndSetIfChanged(ref showNodesToolbar, value);
    }

    public bool HasAlphaAccess { get; }

    public bool ShowEditor
    {
        get => showEditor;
        set => RaiseAndSetIfChanged(ref showEditor, value);
    }

    public bool IsLoadingTemplates => false;

    /// <summary>
    /// Opening a root shows its selected tree, else its main tree, else its first one.
    /// </summary>
    public IBehaviorTreeRootNode Root
    {
        get => root;
        set
        {
            RaiseAndSetIfChanged(ref root, value);
            selectedNodes.Clear();
            SelectedNode = null;
            SelectedBehaviorTree = value == null ? null : value.SelectedTree ?? value.MainTree ?? value.BehaviorTrees.Items.FirstOrDefault();
        }
    }

    public IBehaviorTreeNode SelectedBehaviorTree
    {
        get => selectedBehaviorTree;
        set
        {
            RaiseAndSetIfChanged(ref selectedBehaviorTree, value);
            if (root != null && value != null)
            {
                root.SelectedTreeId = value.Id;
            }
        }
    }

    public IBTNode SelectedNode
    {
        get => selectedNode;
        private set => RaiseAndSetIfChanged(ref selectedNode, value);
    }

    public IBTNode MaximizedNode
    {
        get => maximizedNode;
        private set => RaiseAndSetIfChanged(ref maximizedNode, value);
    }

    public IObservableCache<IBTNode, BTNodeId> SelectedNodes { get; }

    public IObservableList<AuraEntityDescriptor> KnownNodes { get; }

    public IObservableList<INode> TemplateNodes { get; }

    public IObservableList<INode> SharedNodes { get; }

    public ICommandWrapper ZoomCommand { get; }

    public ICommandWrapper ArrangeCommand { get; }

    public ICommandWrapper LoadFromFileCommand { get; }

    public ICommandWrapper CopySelectedToClipboardCommand { get; }

    public ICommandWrapper PasteFromClipboard { get; }

    public ICommandWrapper SelectAllCommand { get; }

    public ICommandWrapper ResetSelectionCommand { get; }

    public ICommandWrapper CloneSelectedCommand { get; }

    public ICommandWrapper RunSelectedCommand { get; }

    public ICommandWrapper ShowDocumentationCommand { get; }

    public ICommandWrapper RunTreeCommand { get; }

    public ICommandWrapper DeleteSelectedCommand { get; }

    public ICommandWrapper SaveToFileCommand { get; }

    public ICommandWrapper UnloadCommand { get; }

    public ICommandWrapper AddNewTreeCommand { get; }

    public ICommandWrapper AddNewMacroCommand { get; }

    public ICommandWrapper DeleteTreeCommand { get; }

    public ICommandWrapper AddNewNodeCommand { get; }

    public ICommandWrapper MoveNodeUpCommand { get; }

    public ICommandWrapper MoveNodeDownCommand { get; }

    public ICommandWrapper MoveNodeRightCommand { get; }

    public ICommandWrapper MoveNodeLeftCommand { get; }

    public ICommandWrapper PopoutCommand { get; }

    public ICommandWrapper ToggleNodeEditorMaximizeCommand { get; }

    public ICommandWrapper ExitNodeEditorMaximizeCommand { get; }

    public ICommandWrapper PopoutNodeEditorCommand { get; }

    public ICommandWrapper UndoCommand { get; }

    public ICommandWrapper RedoCommand { get; }

    public IObservable<NotificationConfig> Notifications => notifications;

    public IObservable<AntConfirmRequest> ConfirmRequests => confirmRequests;

    public Task SelectNodes(IBTNode[] nodes, bool preserveSelection = false)
    {
        selectedNodes.Edit(x =>
        {
            if (!preserveSelection)
            {
                foreach (var node in x.Items)
                {
                    node.IsSelected = false;
                }

                x.Clear();
            }

            foreach (var node in nodes)
            {
                node.IsSelected = true;
            }

            x.AddOrUpdate(nodes);
        });
        SelectedNode = nodes.LastOrDefault() ?? (preserveSelection ? SelectedNode : null);
        return Task.CompletedTask;
    }

    public Task ResetSelection() => SelectNodes(Array.Empty<IBTNode>());

    public Task ToggleNodeEditorMaximize(IBTNode node)
    {
        MaximizedNode = ReferenceEquals(MaximizedNode, node) ? null : node;
        return Task.CompletedTask;
    }

    public Task ExitNodeEditorMaximize()
    {
        MaximizedNode = null;
        return Task.CompletedTask;
    }

    public Task PopoutNodeEditor(IBTNode node)
    {
        throw new NotSupportedException($"The node editor of {node} cannot be popped out: a popout needs a second window");
    }

    public Task SelectPreviousNode(IBTNode node, bool preserveSelection = false) => SelectSibling(node, -1, preserveSelection);

    public Task SelectNextNode(IBTNode node, bool preserveSelection = false) => SelectSibling(node, +1, preserveSelection);

    /// <summary>
    /// The new node goes under the selected node when it can take children, else under the tree shown.
    /// </summary>
    public Task<IBTNode> AddNewNode(IBTNodeProperties nodeProperties)
    {
        var parent = SelectedNode is { } selected && selected.CanBecomeParent() ? selected : SelectedBehaviorTree;
        return AddNewNode(nodeProperties, parent, null);
    }

    /// <summary>
    /// Adds the node under the parent (the tree shown when none is given), after the target node when one is given,
    /// and selects it.
    /// </summary>
    public async Task<IBTNode> AddNewNode(IBTNodeProperties nodeProperties, IBTNode parent, IBTNode targetNode)
    {
        parent ??= SelectedBehaviorTree ?? throw new InvalidOperationException("No behavior tree is open");
        if (string.IsNullOrEmpty(nodeProperties.Id))
        {
            nodeProperties.Id = entityFactory.Next();
        }

        var node = ((INode) parent).AddChild<INode>(nodeProperties);
        if (targetNode != null)
        {
            PlaceAfter(parent, node, targetNode);
        }

        await SelectNodes(new IBTNode[] { node });
        return node;
    }

    /// <summary>
    /// Moves the node (with its children) under the new parent, after the target node when one is given.
    /// </summary>
    public async Task MoveNode(IBTNode node, IBTNode newParentNode, IBTNode targetNode)
    {
        if (!ReferenceEquals(node.Parent, newParentNode))
        {
            ((IBTNodeContainer) node.Parent).ChildrenSource.Remove((INode) node);
            ((IBTNodeContainer) newParentNode).ChildrenSource.AddOrUpdate((INode) node);
        }

        if (targetNode != null)
        {
            PlaceAfter(newParentNode, node, targetNode);
        }

        await SelectNodes(new[] { node });
    }

    private static void PlaceAfter(IBTNode parent, IBTNode node, IBTNode targetNode)
    {
        var order = parent.ChildrenAsList.Items.Where(x => !ReferenceEquals(x, node)).ToList();
        order.Insert(order.IndexOf(targetNode) + 1, node);
        Reorder(parent, order);
    }

    /// <summary>
    /// Children keep the order they were added in, so a new order is written by adding them again in it.
    /// </summary>
    private static void Reorder(IBTNode parent, System.Collections.Generic.IReadOnlyList<IBTNode> order)
    {
        ((IBTNodeContainer) parent).ChildrenSource.Edit(x =>
        {
            foreach (var child in order)
            {
                x.RemoveKey(((INode) child).Id);
            }

            x.AddOrUpdate(order.Cast<INode>());
        });
    }

    private Task MoveAmongSiblings(IBTNode node, int offset)
    {
        var siblings = node.Parent?.ChildrenAsList.Items.ToList();
        var index = siblings?.IndexOf(node) ?? -1;
        if (index < 0 || index + offset < 0 || index + offset >= siblings.Count)
        {
            return Task.CompletedTask;
        }

        siblings.RemoveAt(index);
        siblings.Insert(index + offset, node);
        Reorder(node.Parent, siblings);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Left: the node moves up one level, after its parent. Right: it moves into the sibling before it.
    /// </summary>
    private Task MoveNodeLeft(IBTNode node)
    {
        var parent = node.Parent;
        return parent?.Parent == null || parent is IBehaviorTreeNode ? Task.CompletedTask : MoveNode(node, parent.Parent, parent);
    }

    private Task MoveNodeRight(IBTNode node)
    {
        var siblings = node.Parent?.ChildrenAsList.Items.ToList();
        var index = siblings?.IndexOf(node) ?? -1;
        return index > 0 && siblings[index - 1].CanBecomeParent() ? MoveNode(node, siblings[index - 1], null) : Task.CompletedTask;
    }

    private async Task SelectSibling(IBTNode node, int offset, bool preserveSelection)
    {
        var siblings = node?.Parent?.ChildrenAsList.Items.ToList();
        var index = siblings?.IndexOf(node) ?? -1;
        if (index >= 0 && index + offset >= 0 && index + offset < siblings.Count)
        {
            await SelectNodes(new[] { siblings[index + offset] }, preserveSelection);
        }
    }

    private async Task CloneSelected()
    {
        var clones = selectedNodes.Items.Where(x => x.Parent != null).ToArray();
        foreach (var node in clones)
        {
            var properties = WithNewIds(((INode) node).CloneProperties(includeChildren: true));
            await AddNewNode(properties, node.Parent, node);
        }
    }

    private IBTNodeProperties WithNewIds(IBTNodeProperties properties)
    {
        properties.Id = entityFactory.Next();
        foreach (var child in properties.Children ?? Array.Empty<TordaLor.Modularity.PoeConfigMetadata<IAuraProperties>>())
        {
            WithNewIds((IBTNodeProperties) child.Value);
        }

        return properties;
    }

    private async Task DeleteSelected()
    {
        var nodes = selectedNodes.Items.Where(x => x is not IBehaviorTreeNode && x is not IBehaviorTreeRootNode).ToArray();
        await ResetSelection();
        foreach (var node in nodes)
        {
            node.Remove();
        }
    }

    private async Task AddNewTree()
    {
        var rootNode = Root ?? throw new InvalidOperationException("No behavior tree root is open");
        var tree = rootNode.AddChild<IBehaviorTreeNode>(new BehaviorTreeNodeProperties { Id = entityFactory.Next(), Name = "New Tree" });
        rootNode.MainTreeId ??= tree.Id;
        SelectedBehaviorTree = tree;
        await ResetSelection();
    }

    private async Task DeleteTree()
    {
        var tree = SelectedBehaviorTree;
        if (tree == null)
        {
            return;
        }

        await ResetSelection();
        tree.Remove();
        if (Root.MainTreeId == tree.Id)
        {
            Root.MainTreeId = null;
        }

        SelectedBehaviorTree = Root.MainTree ?? Root.BehaviorTrees.Items.FirstOrDefault();
    }

    private ICommandWrapper NotSupported(string reason)
    {
        return CommandWrapper.Create(() => Task.FromException(new NotSupportedException(reason))).AddTo(Anchors);
    }
}
