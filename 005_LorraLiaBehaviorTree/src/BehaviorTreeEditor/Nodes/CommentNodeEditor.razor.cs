/*
 * An editor component bound to a comment node that adds no members to the base reactive component.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class CommentNodeEditor : BlazorReactiveComponent<CommentNode>
{
}
