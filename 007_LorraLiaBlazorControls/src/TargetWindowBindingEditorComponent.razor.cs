/*
 * Declares the parameters of a component that edits a window-match binding, taking both a main and
 * a compatibility property expression along with child content and styling classes. Both lifecycle
 * hooks are empty here, so no setup runs in this code.
 */
using System.Linq.Expressions;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Modularity;

namespace LorraLia.Blazor.Controls;

public class TargetWindowBindingEditorComponent : BlazorReactiveComponent
{
    [Parameter, EditorRequired]
    public Expression<Func<WindowMatchExpression>> TargetProperty { get; set; }
    
    /// <summary>
    /// Like TargetProperty it is EditorRequired, so Blazor warns when a caller leaves it out.
    /// </summary>
    [Parameter, EditorRequired]
    public Expression<Func<WindowMatchExpression>> CompatibilityTargetProperty { get; set; }
    
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    
    [Parameter]
    public bool IsReadOnly { get; set; }
    
    [Parameter]
    public string ContainerClass { get; set; }
    
    [Parameter]
    public string ButtonClass { get; set; }
    
    protected override void OnInitialized()
    {
    }

    protected override void OnParametersSet()
    {
    }
}
