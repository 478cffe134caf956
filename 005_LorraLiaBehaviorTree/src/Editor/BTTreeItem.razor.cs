/*
 * Tree item for behavior-tree nodes that gets an errors editor by injection and its enclosing
 * BTTreeView through a named cascading parameter.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.ViewModels;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor.Controls;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTTreeItem : BTTreeItemBase<IBTNode>
{
    [Inject]
    public IHasErrorsEditor ErrorsEditor { get; init; }

    [CascadingParameter(Name = BTTreeView.ParentTreeViewName)]
    public BTTreeView ParentTreeView { get; set; }
}
