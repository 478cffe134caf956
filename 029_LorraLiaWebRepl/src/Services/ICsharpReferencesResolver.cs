/*
 * Contract for mapping script code and namespaces to assemblies and Roslyn metadata references,
 * with a shared default implementation reached through the static Instance property.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Web.Repl.Services;

public interface ICsharpReferencesResolver
{
    /// <summary>
    /// Lazy with default settings is thread-safe: the first access from any thread creates the
    /// single resolver, and every later access returns that same object.
    /// </summary>
    private static readonly Lazy<CsharpReferencesResolver> InstanceSupplier = new(() => new CsharpReferencesResolver());
    public static ICsharpReferencesResolver Instance => InstanceSupplier.Value;

    [NotNull]
    ISet<string> GetNamespaces(Assembly assembly);

    [ItemNotNull]
    IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode);

    [ItemNotNull]
    IReadOnlyList<MetadataReference> ResolveMetadataByNamespace(IEnumerable<string> namespaces);

    [ItemNotNull]
    IReadOnlyList<Assembly> ResolveAssembliesByNamespace(string @namespace);

    [ItemNotNull]
    IReadOnlyList<Assembly> ResolveAssembliesFromCode(string scriptCode);
    
    [ItemNotNull]
    IReadOnlyList<Assembly> FindLoadedAssemblyByNamespace(string @namespace);
}
