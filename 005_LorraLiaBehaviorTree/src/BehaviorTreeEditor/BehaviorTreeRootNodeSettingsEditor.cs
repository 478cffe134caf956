/*
 * Reactive component bound to a BehaviorTreeRootNode that declares no members beyond its base.
 */
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeRootNodeSettingsEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
