/*
 * Icon component for an INode view model, exposing an SVG icon id that only it can set.
 */
using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeIcon : BlazorReactiveComponent<INode>
{
    public string SvgIconId { get; private set; }
}
