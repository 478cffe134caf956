/*
 * Blazor component over a BehaviorTreeRootNode whose only state is the settable
 * ShowEnablingConditions flag.
 */
using AntDesign;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTTriggerEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public bool ShowEnablingConditions { get; set; }
}
