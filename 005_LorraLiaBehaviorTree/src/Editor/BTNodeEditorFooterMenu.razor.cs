/*
 * Code-behind for a footer menu bound to an INode view model. It gets notification, event logging,
 * shared and error-editor services by injection, and exposes three tick-related command wrappers
 * plus busy and docs flags that only this class can set.
 */
using AntDesign;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeEditorFooterMenu : BlazorReactiveComponent<INode>
{
    [Inject]
    public INotificationService NotificationService { get; init; }
    
    [Inject]
    public IAuraEventLoggingService EventLoggingService { get; init; }

    [Inject]
    public IEyeSharedServices EyeSharedServices { get; init; }
    
    [Inject]
    public IHasErrorsEditor ErrorsEditor { get; init; }
    
    public ICommandWrapper StopTickCommand { get; private set; }
    public ICommandWrapper TickCommand { get; private set; }
    public ICommandWrapper StartTickingCommand { get; private set; }
    public bool IsBusy { get; private set; }

    public bool ShowDocs { get; private set; }
    
    /// <summary>
    /// Parents that pass no label get "Run Now".
    /// </summary>
    [Parameter] public string RunButtonLabel { get; set; } = "Run Now";
}
