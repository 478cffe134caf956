/*
 * Description view for a wait node that shows how much of the current wait remains, as a time and
 * as a percentage.
 */
using System;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class MacroWaitNodeDescription : BlazorReactiveComponent<MacroWaitNode>
{
    /// <summary>
    /// Before mounting this is 0; once mounted, 3 s left of a 12 s wait gives 3 / 12 * 100 = 25.
    /// </summary>
    public double TimeLeftPercentage =>
        IsMounted
            ? TimeLeft / Model.CurrentWaitDuration * 100
            : 0;

    /// <summary>
    /// Before mounting it shows the full wait; once mounted it asks the model for the live
    /// remainder.
    /// </summary>
    public TimeSpan TimeLeft =>
        IsMounted
            ? Model.GetWaitTimeLeft()
            : Model.CurrentWaitDuration;

    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }
}
