/*
 * Blazor component whose parameters take an untyped value, the type to edit it as, and a
 * ValueChanged callback for two-way binding.
 */
using System;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.TypeEditors;

public partial class GenericTypeEditor : BlazorReactiveComponent
{
    [Parameter]
    public object Value { get; set; }
    
    [Parameter]
    public Type TargetType { get; set; }
    
    [Parameter]
    public EventCallback<object> ValueChanged { get; set; }
}
