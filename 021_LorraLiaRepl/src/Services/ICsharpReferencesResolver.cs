/*
 * Maps between C# code, namespaces and assemblies to find the metadata references a script needs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Repl.Services;

public interface ICsharpReferencesResolver
{
    ISet<string> GetNamespaces(Assembly assembly);

    /// <summary>
    /// Overload with no parse options, taking the script as a plain string.
    /// </summary>
    IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode);

    IReadOnlyList<MetadataReference> ResolveMetadataByNamespace(IEnumerable<string> namespaces);

    IReadOnlySet<Assembly> ResolveAssembliesByNamespace(string @namespace);

    IReadOnlyList<Assembly> ResolveAssembliesFromCode(string scriptCode);

    IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode, CSharpParseOptions parseOptions);

    /// <summary>
    /// Same as the string form but takes SourceText, avoiding a string copy of large sources.
    /// </summary>
    IReadOnlyList<string> ResolveNamespacesFromCode(SourceText scriptCode, CSharpParseOptions parseOptions);

    /// <summary>
    /// Works on an already parsed tree, so no parse options are needed.
    /// </summary>
    IReadOnlyList<string> ResolveNamespacesFromCode(SyntaxTree syntaxTree);
}
