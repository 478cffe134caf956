/*
 * Tree-node component for an IBTNode view model. It takes a flag for whether drops are accepted
 * and holds the Ant Design tree node, which subclasses can read but only this class sets.
 */
using BlazorReteJs;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Blazor.Shared;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTTreeViewNode : BlazorReactiveComponent<IBTNode>
{
    [Parameter]
    public bool Droppable { get; set; }

    protected AntDesign.TreeNode<IBTNode> Node { get; private set; }
}
