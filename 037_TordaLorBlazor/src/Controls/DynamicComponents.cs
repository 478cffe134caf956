using System;
using System.Collections.Generic;

namespace TordaLor.Blazor.Controls.Services;

/// <summary>
/// Identifies a component registered for rendering by a dynamic host.
/// </summary>
public readonly record struct DynamicComponentId(string Value);

/// <summary>
/// The component type a dynamic host renders and the parameters it passes.
/// </summary>
public sealed record DynamicComponentDescriptor(Type ComponentType, IDictionary<string, object> Parameters);

/// <summary>
/// Holds the components registered for dynamic hosts, by id.
/// </summary>
public interface IDynamicComponentParameterStorage
{
    DynamicComponentDescriptor Resolve(DynamicComponentId id);
}
