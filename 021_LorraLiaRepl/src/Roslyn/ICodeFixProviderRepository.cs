/*
 * Exposes loaded Roslyn refactoring, code-fix and analyzer providers and the assemblies they came
 * from.
 */
using System.Collections.Immutable;
using System.Reflection;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CodeRefactorings;
using Microsoft.CodeAnalysis.Diagnostics;

namespace LorraLia.Repl.Roslyn;

    public interface ICodeFixProviderRepository
    {
        ImmutableArray<CodeRefactoringProvider> CodeRefactoringProviders { get; }
        ImmutableArray<CodeFixProvider> CodeFixProviders { get; }
        ImmutableArray<DiagnosticAnalyzer> CodeDiagnosticAnalyzerProviders { get; }
        ImmutableArray<Assembly> Assemblies { get; }

        /// <summary>
        /// Code-fix providers grouped by the diagnostic id string they handle.
        /// </summary>
        ImmutableDictionary<string, ImmutableArray<CodeFixProvider>> CodeFixProvidersByDiagnosticId { get; }
    }
