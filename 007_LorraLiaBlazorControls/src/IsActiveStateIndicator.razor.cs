/*
 * A Blazor component that extends BlazorReactiveComponent and adds one nullable boolean parameter,
 * without defining its own markup or logic.
 */
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Bindings;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public class IsActiveStateIndicator : BlazorReactiveComponent
{
    /// <summary>
    /// Being nullable, this holds a third state besides true and false: null, meaning the parent
    /// component never set it.
    /// </summary>
    [Parameter]
    public bool? IsActive { get; set; }
}
