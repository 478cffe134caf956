/*
 * Versioned settings for the bindings editor. Bindings are hidden by default, and the version
 * starts at 1.
 */
using System;
using TordaLor.Modularity;
using JetBrains.Annotations;
using PropertyBinder;

namespace LorraLia.UI.Bindings.Models;

public sealed record BindingsEditorConfig : IPoeEyeConfigVersioned, IEquatable<BindingsEditorConfig>
{
    public bool ShowBindings { get; init; } = false;

    public int Version { get; set; } = 1;
}
