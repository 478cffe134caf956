/*
 * Empty code-behind for a Blazor component bound to a BehaviorTreeRootNode.
 */
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor
{
    public class BehaviorTreeRootNodeSettingsEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
    {
    }
}
