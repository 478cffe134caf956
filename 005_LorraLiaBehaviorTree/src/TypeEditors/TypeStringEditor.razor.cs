/*
 * Editor component for string values, built on TypeEditorBase.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.TypeEditors;

public partial class TypeStringEditor : TypeEditorBase
{
    public override Type SupportedType => typeof(string);
    /// <summary>
    /// Null when Value is null; otherwise Value.ToString(), so a non-string value still appears as
    /// text.
    /// </summary>
    public string TypedValue => Value?.ToString();

    public TypeStringEditor()
    {
    }
}
