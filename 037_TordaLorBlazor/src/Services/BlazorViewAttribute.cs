using System;

namespace TordaLor.Blazor.Services;

/// <summary>
/// Marks a component as the view of a data context type; ViewTypeKey (also written ViewKey) picks
/// one of several views of the same type, e.g. an icon or a description template.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class BlazorViewAttribute : Attribute
{
    public Type DataContextType { get; set; }

    public string ViewTypeKey { get; set; }

    public string ViewKey
    {
        get => ViewTypeKey;
        set => ViewTypeKey = value;
    }

    /// <summary>
    /// The view is left out of the automatic registration and is only used where it is registered
    /// by hand.
    /// </summary>
    public bool IsForManualRegistrationOnly { get; set; }
}
