/*
 * Parameters and element ids for a Blazor component that displays an Exception.
 */
using System;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public partial class ExceptionDisplay : BlazorReactiveComponent
{
    [Parameter]
    public Exception Exception { get; set; }
    
    /// <summary>
    /// Defaults to a predicate that returns false for every string.
    /// </summary>
    [Parameter]
    public Predicate<string> CutoffMatcher { get; set; } = x => false;

    /// <summary>
    /// Each instance gets new GUID strings, so ids do not clash between components on one page.
    /// </summary>
    public string ExceptionTreeElementId { get; } = Guid.NewGuid().ToString();
    public string ErrorTextElementId { get; } = Guid.NewGuid().ToString();
    public string StackTraceElementId { get; } = Guid.NewGuid().ToString();
}
