/*
 * Blazor view over an IAuraListStateEvaluator, registered through the BlazorView attribute, with
 * display parameters and commands for a list of linked auras.
 */
using System.Reactive;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

[BlazorView]
public partial class LinkedAurasEditor : BlazorReactiveComponent<IAuraListStateEvaluator>
{
    [Parameter]
    public bool HideLinks { get; set; }

    [Parameter]
    public bool HideButton { get; set; }

    [Parameter]
    public bool ShowActivationSettings { get; set; }

    /// <summary>
    /// These defaults apply when the parent passes nothing.
    /// </summary>
    [Parameter]
    public string ButtonText { get; set; } = "Linked Auras";

    [Parameter]
    public string LinkItemClass { get; set; } = "ant-list-bordered";

    [Parameter]
    public string LinkItemStyle { get; set; }
    
    /// <summary>
    /// Commands are exposed as ICommandWrapper for the markup to bind to; they have no setter.
    /// </summary>
    public ICommandWrapper ShowPopupEditor { get; }

    public ICommandWrapper RemoveEvaluator { get; }

    public ICommandWrapper NavigateToItem { get; }

    public bool HasAuraTree { get; }
}
