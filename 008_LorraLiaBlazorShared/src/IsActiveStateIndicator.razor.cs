/*
 * Reactive component that takes a nullable active flag and gathers every attribute that matches no
 * declared parameter.
 */
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using System.Collections.Generic;

namespace LorraLia.Blazor.Shared;

public class IsActiveStateIndicator : TordaLor.Blazor.BlazorReactiveComponent
{
    /// <summary>
    /// Being nullable, this has three states, so markup can tell "not given" apart from false.
    /// </summary>
    [Parameter]
    public bool? IsActive { get; set; }
    /// <summary>
    /// Attributes that match no declared parameter are collected here instead of raising an error.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> AdditionalAttributes { get; set; }
}
