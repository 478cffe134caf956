/*
 * Maps C# code to the assemblies and metadata references it needs. The using directives of the
 * parsed code give namespace names, and the namespaces cache maps each name to the assemblies that
 * declare types in it. The metadata references cache then turns those assemblies into references.
 * The default instance wires in the shared singletons of both caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Services;

internal sealed class CsharpReferencesResolver : DisposableReactiveObject, ICsharpReferencesResolver
{
    private static readonly Lazy<CsharpReferencesResolver> InstanceSupplier = new(() => new CsharpReferencesResolver(CsharpNamespacesCache.Instance, MetadataReferencesCache.Instance));
    private static readonly IFluentLog Log = typeof(CsharpReferencesResolver).PrepareLogger();
        
    /// <summary>
    /// Parses with the preview language version and the regular, non-script source kind;
    /// documentation comments are parsed too.
    /// </summary>
    private static readonly CSharpParseOptions DefaultParseOptions = new CSharpParseOptions(
        LanguageVersion.Preview,
        DocumentationMode.Parse,
        SourceCodeKind.Regular);
    
    private readonly ICsharpNamespacesCache namespacesCache;
    private readonly IMetadataReferencesCache metadataReferencesCache;

    internal static CsharpReferencesResolver Instance => InstanceSupplier.Value;

    public CsharpReferencesResolver(ICsharpNamespacesCache namespacesCache, IMetadataReferencesCache metadataReferencesCache)
    {
        this.namespacesCache = namespacesCache;
        this.metadataReferencesCache = metadataReferencesCache;
    }

    public ISet<string> GetNamespaces(Assembly assembly)
    {
        return namespacesCache.GetNamespaces(assembly.GetName());
    }

    public IReadOnlyList<MetadataReference> ResolveMetadataByNamespace(IEnumerable<string> namespaces)
    {
        // An assembly found under several namespaces, or distinct Assembly objects with equal
        // names, is kept once: the first one seen. This happens before the assemblies are turned
        // into references.
        var assemblies = namespaces
            .Select(ResolveAssembliesByNamespace)
            .SelectMany(x => x)
            .DistinctBy(x => x.GetName(), ReplHelper.AssemblyNameComparer)
            .ToArray();
        return metadataReferencesCache.Resolve(assemblies);
    }

    public IReadOnlySet<Assembly> ResolveAssembliesByNamespace(string @namespace)
    {
        return namespacesCache.ResolveAssembliesByNamespace(@namespace);
    }

    public IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode)
    {
        return ResolveNamespacesFromCode(scriptCode, DefaultParseOptions);
    }

    public IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode, CSharpParseOptions parseOptions)
    {
        var syntaxTree = CSharpSyntaxTree.ParseText(scriptCode, parseOptions);
        return ResolveNamespacesFromCode(syntaxTree);
    }

    public IReadOnlyList<string> ResolveNamespacesFromCode(SourceText scriptCode, CSharpParseOptions parseOptions)
    {
        var syntaxTree = CSharpSyntaxTree.ParseText(scriptCode, parseOptions);
        return ResolveNamespacesFromCode(syntaxTree);
    }
        
    public IReadOnlyList<string> ResolveNamespacesFromCode(SyntaxTree syntaxTree)
    {
        var namespaces = new HashSet<string>();
            
        var root = syntaxTree.GetRoot();
        // DescendantNodes also finds usings nested inside namespace declarations. The resulting
        // strings are treated as namespaces even when they name a type, as with using static.
        foreach (var usingDirective in root.DescendantNodes().OfType<UsingDirectiveSyntax>())
        {
            // Name is null for an alias to a type that is not a name, such as a tuple, and those
            // directives are skipped.
            if (usingDirective.Name is not null)
            {
                namespaces.Add(usingDirective.Name!.GetText().ToString());
            }
        }
            
        // Duplicates collapse in the HashSet, so the returned names are not in the order they
        // appear in the code.
        return namespaces.ToArray();
    }

    public IReadOnlyList<Assembly> ResolveAssembliesFromCode(string scriptCode)
    {
        // Unlike ResolveMetadataByNamespace, duplicates are removed by Assembly equality, not by
        // name.
        return ResolveNamespacesFromCode(scriptCode)
            .SelectMany(ResolveAssembliesByNamespace)
            .Distinct()
            .ToArray();
    }
}
