/*
 * Abstract base for single-type editor components: each subclass names its SupportedType, and the
 * untyped Value with ValueChanged pair follows Blazor's two-way binding convention.
 */
using System;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.TypeEditors;

public abstract class TypeEditorBase : BlazorReactiveComponent
{
    public abstract Type SupportedType { get; }
    [Parameter]
    public object Value { get; set; }
    
    [Parameter]
    public EventCallback<object> ValueChanged { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
