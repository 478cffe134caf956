/*
 * Record describing one bindable property by path, reflection info, depth, name and root type.
 * Only Description stays settable after creation, and value equality includes it.
 */
using System;
using System.Reflection;
using TordaLor.Bindings;

namespace LorraLia.Shared.Bindings;

public sealed record BindablePropertyInfo : IEquatable<BindablePropertyInfo>
{
    public string PropertyPath { get; init; }
    
    public PropertyInfo PropertyInfo { get; init; } 
    
    public int Depth { get; init; }
    
    public string Name { get; init; }
    
    public string Description { get; set; }
    
    public Type RootType { get; init; }
}
