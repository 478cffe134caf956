/*
 * A description component for any node that adds no members to its base.
 */
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class DefaultNodeDescription : BlazorReactiveComponent<INodeBase>
{
}
