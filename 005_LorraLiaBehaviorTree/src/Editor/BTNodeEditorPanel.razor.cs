/*
 * Panel code-behind for a reactive behavior-tree editor view model. It takes the node to edit and
 * the host mode as parameters, and its view attribute marks it for manual registration only.
 */
using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using AntDesign;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTNodeEditorPanel : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
    [Parameter]
    public IBTNode Node { get; set; }

    [Parameter]
    public BTNodeEditorHostMode HostMode { get; set; }
}
