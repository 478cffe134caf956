/*
 * Header menu code-behind for an INode view model, holding a publicly settable data-context name
 * and an edit-mode flag.
 */
using AntDesign;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Services;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeEditorHeaderMenu : BlazorReactiveComponent<INode>
{
    public string DataContextName { get; set; }
    public bool IsInEditMode { get; set; }
}
