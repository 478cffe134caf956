/*
 * Registers a component for IWindowSelectorEditor data contexts and gives it the injected OSD
 * selection service.
 */
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Osd;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

/// <summary>
/// The attribute ties this view to IWindowSelectorEditor as its data-context type.
/// </summary>
[BlazorView(DataContextType = typeof(IWindowSelectorEditor))]
public class WindowSelectorEditorComponent : BlazorReactiveComponent
{
    [Inject]
    public IOsdSelectionService OsdSelectionService { get; init; }
}
