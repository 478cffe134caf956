/*
 * Declares the contract for an editor that works on a behavior-tree root. It covers the selected
 * tree and nodes, a maximized node, and observable lists of known, template and shared nodes.
 * Command wrappers handle clipboard, selection, layout, file, tree and node editing, hosting, undo
 * and redo. Notifications and ConfirmRequests are observable streams of notification and
 * confirm-request values. Asynchronous methods change the selection and node-editor hosting, and
 * add or move nodes.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using AntDesign;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Blazor.Controls;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public interface IReactiveBehaviorTreeEditor: IDisposableReactiveObject
{
    bool ShowNodesToolbar { get; set; }

    bool HasAlphaAccess { get; }

    bool ShowEditor { get; set; }

    bool IsLoadingTemplates { get; }

    IBehaviorTreeRootNode Root { get; set; }

    IBehaviorTreeNode SelectedBehaviorTree { get; set; }

    /// <summary>
    /// SelectedNode and SelectedNodes have no setters; through this interface the selection changes
    /// only via SelectNodes, ResetSelection, SelectPreviousNode and SelectNextNode, or the related
    /// commands.
    /// </summary>
    IBTNode SelectedNode { get; }

    /// <summary>
    /// MaximizedNode has no setter here; the interface offers ToggleNodeEditorMaximize and
    /// ExitNodeEditorMaximize, plus matching commands, to change how the node editor is hosted.
    /// </summary>
    IBTNode MaximizedNode { get; }

    IObservableCache<IBTNode, BTNodeId> SelectedNodes { get; }

    IObservableList<AuraEntityDescriptor> KnownNodes { get; }

    IObservableList<INode> TemplateNodes { get; }

    IObservableList<INode> SharedNodes { get; }

    ICommandWrapper ZoomCommand { get; }

    ICommandWrapper ArrangeCommand { get; }

    ICommandWrapper LoadFromFileCommand { get; }

    ICommandWrapper CopySelectedToClipboardCommand { get; }

    ICommandWrapper PasteFromClipboard { get; }

    ICommandWrapper SelectAllCommand { get; }

    ICommandWrapper ResetSelectionCommand { get; }

    ICommandWrapper CloneSelectedCommand { get; }

    ICommandWrapper RunSelectedCommand { get; }

    ICommandWrapper ShowDocumentationCommand { get; }

    ICommandWrapper RunTreeCommand { get; }

    ICommandWrapper DeleteSelectedCommand { get; }

    ICommandWrapper SaveToFileCommand { get; }

    ICommandWrapper UnloadCommand { get; }

    ICommandWrapper AddNewTreeCommand { get; }

    ICommandWrapper AddNewMacroCommand { get; }

    ICommandWrapper DeleteTreeCommand { get; }

    ICommandWrapper AddNewNodeCommand { get; }

    ICommandWrapper MoveNodeUpCommand { get; }

    ICommandWrapper MoveNodeDownCommand { get; }

    ICommandWrapper MoveNodeRightCommand { get; }

    ICommandWrapper MoveNodeLeftCommand { get; }

    ICommandWrapper PopoutCommand { get; }

    ICommandWrapper ToggleNodeEditorMaximizeCommand { get; }

    ICommandWrapper ExitNodeEditorMaximizeCommand { get; }

    ICommandWrapper PopoutNodeEditorCommand { get; }

    ICommandWrapper UndoCommand { get; }

    ICommandWrapper RedoCommand { get; }

    IObservable<NotificationConfig> Notifications { get; }

    IObservable<AntConfirmRequest> ConfirmRequests { get; }

    /// <summary>
    /// preserveSelection defaults to false, so a call that omits it passes false.
    /// </summary>
    Task SelectNodes(IBTNode[] nodes, bool preserveSelection = false);

    Task ResetSelection();

    Task ToggleNodeEditorMaximize(IBTNode node);

    Task ExitNodeEditorMaximize();

    Task PopoutNodeEditor(IBTNode node);

    Task SelectPreviousNode(IBTNode node, bool preserveSelection = false);

    Task SelectNextNode(IBTNode node, bool preserveSelection = false);

    Task<IBTNode> AddNewNode(IBTNodeProperties nodeProperties);
    
    /// <summary>
    /// This overload also takes a parent and a target node; the first overload takes the properties
    /// alone.
    /// </summary>
    Task<IBTNode> AddNewNode(IBTNodeProperties nodeProperties, IBTNode parent, IBTNode targetNode);

    /// <summary>
    /// MoveNode takes the node, its new parent and a target node, which match the parent and target
    /// parameters of the longer AddNewNode overload.
    /// </summary>
    Task MoveNode(IBTNode node, IBTNode newParentNode, IBTNode targetNode);
}
