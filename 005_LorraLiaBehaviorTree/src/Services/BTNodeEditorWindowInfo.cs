/*
 * Immutable record grouping a behavior tree editor, a node and a Blazor window.
 */
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor.Wpf;

namespace LorraLia.BehaviorTree.Services;

public sealed record BTNodeEditorWindowInfo(
    IReactiveBehaviorTreeEditor Editor,
    IBTNode Node,
    IBlazorWindow Window);
