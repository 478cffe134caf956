/*
 * Contract for turning loaded assemblies into Roslyn metadata references, with a lazily created
 * shared implementation exposed through the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DynamicData;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Web.Repl.Services;

public interface IMetadataReferencesCache
{
    /// <summary>
    /// Created on first access; every later caller gets the same instance.
    /// </summary>
    private static readonly Lazy<MetadataReferencesCache> InstanceSupplier = new(() => new MetadataReferencesCache());
        
    public static IMetadataReferencesCache Instance => InstanceSupplier.Value;

    [NotNull]
    MetadataReference ResolveMetadata(Assembly assembly);

    IReadOnlyList<MetadataReference> Resolve(params Assembly[] assemblies);
}
