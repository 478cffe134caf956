/*
 * Declares the injected services and parameters for a component that edits the default variables
 * of an IEyeItem; the initialization hook holds no logic here, so setup happens elsewhere.
 */
using System.Collections.Immutable;
using System.Linq.Expressions;
using AntDesign;
using LorraLia.Shared;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.HierarchicalDefaultProperties;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using TordaLor.Native;

namespace LorraLia.Blazor.Controls;

public class DefaultVariablesEditorComponent : BlazorReactiveComponent
{
    [Inject]
    public IEyeItemDefaultPropertiesEditor DefaultPropertiesEditor { get; init; }
    
    [Inject]
    public IBlazorViewRepository BlazorViewRepository { get; init; }
    
    [Inject]
    public IBindingValueConverterRepository BindingValueConverterRepository { get; init; }

    [Inject]
    public INotificationService NotificationService { get; init; }

    [Parameter]
    public bool ShowDisabledEditors { get; set; }

    [Parameter]
    public bool ShowApplyToAll { get; set; }

    /// <summary>
    /// Marked required, so every creation of this component must supply the item whose defaults are
    /// edited.
    /// </summary>
    [Parameter]
    public required IEyeItem Source { get; set; }
    
    public ImmutableHashSet<string> VariablesShownByDefault { get; }
    
    protected override void OnInitialized()
    {
    }
}
