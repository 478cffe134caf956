/*
 * Parameter-only component holding a description, child content and an expanded flag.
 */
using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeEditorGeneral : ComponentBase
{
    [Parameter] public bool IsExpanded { get; set; }
    /// <summary>
    /// Together with IsExpanded this follows Blazor's Value/ValueChanged pattern, so parents can
    /// use bind-IsExpanded.
    /// </summary>
    [Parameter] public EventCallback<bool> IsExpandedChanged { get; set; }
    
    [Parameter] public string Description { get; set; }
    
    [Parameter] public RenderFragment ChildContent { get; set; }
}
