/*
 * Builds the catalog of Roslyn code refactorings, code fixes and diagnostic analyzers found in the
 * Microsoft.CodeAnalysis.Features and Microsoft.CodeAnalysis.CSharp.Features assemblies. The
 * constructor scans every type in both assemblies and keeps the concrete, non-generic ones with a
 * public parameterless constructor. It then instantiates the types that match each base class and
 * indexes the fix providers by the diagnostic ids they can fix. Every result is stored in a
 * get-only property during construction, so the catalog is fixed once the constructor returns and
 * the time spent is logged.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reflection;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CodeRefactorings;
using Microsoft.CodeAnalysis.Diagnostics;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Roslyn;

internal sealed class CodeFixProviderRepository : DisposableReactiveObjectWithLogger, ICodeFixProviderRepository
{
    /// <summary>
    /// Static initializers load both assemblies when the type is first used. A load failure
    /// surfaces as a TypeInitializationException.
    /// </summary>
    static readonly Assembly RoslynFeaturesAssembly = Assembly.Load("Microsoft.CodeAnalysis.Features");
    static readonly Assembly RoslynCSharpFeaturesAssembly = Assembly.Load("Microsoft.CodeAnalysis.CSharp.Features");

    public CodeFixProviderRepository()
    {
        var sw = ValueStopwatch.StartNew();
        Assemblies = [RoslynFeaturesAssembly, RoslynCSharpFeaturesAssembly];
        Log.Info($"Initializing Roslyn refactoring, fixes, etc, assemblies: {(RoslynFeaturesAssembly, RoslynCSharpFeaturesAssembly)}");
            
        // GetConstructor(Type.EmptyTypes) only finds public instance constructors, so providers
        // that lack one are skipped silently. GetTypes throws if any type in an assembly cannot be
        // loaded.
        var providerTypes = (from assembly in Assemblies
                             from type in assembly.GetTypes()
                             let typeInfo = type.GetTypeInfo()
                             where !typeInfo.IsInterface && !typeInfo.IsAbstract && !typeInfo.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null
                             select type).ToArray();
            
        // Each list calls Create separately, so a type deriving from more than one of these bases
        // yields a separate instance in each list.
        CodeRefactoringProviders = providerTypes.Where(t => typeof(CodeRefactoringProvider).IsAssignableFrom(t)).Select(Create<CodeRefactoringProvider>).ToImmutableArray();
        CodeFixProviders = providerTypes.Where(t => typeof(CodeFixProvider).IsAssignableFrom(t)).Select(Create<CodeFixProvider>).ToImmutableArray();
        CodeDiagnosticAnalyzerProviders = providerTypes.Where(t => typeof(DiagnosticAnalyzer).IsAssignableFrom(t)).Select(Create<DiagnosticAnalyzer>).ToImmutableArray();

        // A provider appears under every id it lists. For example, a fixer reporting CS0103 and
        // CS0246 is added to both keys.
        var fixProvidersByDiagnosticId = new Dictionary<string, List<CodeFixProvider>>();
        foreach (var provider in CodeFixProviders)
        {
            foreach (var id in provider.FixableDiagnosticIds)
            {
                if (!fixProvidersByDiagnosticId.TryGetValue(id, out var fixers))
                {
                    fixers = [];
                    fixProvidersByDiagnosticId[id] = fixers;
                }
                fixers.Add(provider);
            }
        }

        // Within each id, providers are ordered by descending RequestPriority. Ids that no
        // provider fixes are absent from the dictionary.
        CodeFixProvidersByDiagnosticId = fixProvidersByDiagnosticId.ToImmutableDictionary(pair => pair.Key, 
                                                                                          pair => pair.Value.OrderByDescending(x => x.RequestPriority).ToImmutableArray());
        Log.Info($"Initialized Roslyn refactoring/fixes etc in {sw.ElapsedMilliseconds:F0}ms: {(CodeRefactoringProviders.Length, CodeFixProviders.Length, CodeDiagnosticAnalyzerProviders.Length)}");
    }

    public ImmutableArray<CodeRefactoringProvider> CodeRefactoringProviders { get; }

    public ImmutableArray<CodeFixProvider> CodeFixProviders { get; }

    public ImmutableArray<DiagnosticAnalyzer> CodeDiagnosticAnalyzerProviders { get; }
        
    public ImmutableArray<Assembly> Assemblies { get; }           
        
    public ImmutableDictionary<string, ImmutableArray<CodeFixProvider>> CodeFixProvidersByDiagnosticId { get; }

    /// <summary>
    /// Creates an instance through the parameterless constructor. It throws ArgumentException on a
    /// null result or when the instance is not a T.
    /// </summary>
    private static T Create<T>(Type type)
    {
        var instance = Activator.CreateInstance(type);
        if (instance == null)
        {
            throw new ArgumentException($"Failed to create instance of type {type}");
        }

        return instance is not T result ? throw new ArgumentException($"Expected that created instance will be of type {typeof(T)}, but {instance.GetType()} is not compatible with it") : result;
    }
}
