/*
 * Exposes four flags for a Blazor reactive component bound to a behavior tree root node: whether
 * enabling conditions and a hotkey are shown, and whether each is supported.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Scaffolding;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor
{
    public class BTTriggerEditor : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeRootNode>
    {
        public bool ShowEnablingConditions { get; set; }
        
        public bool ShowHotkey { get; set; }

        public bool SupportsEnablingConditions { get; }

        public bool SupportsHotkeys { get; }
    }
}
