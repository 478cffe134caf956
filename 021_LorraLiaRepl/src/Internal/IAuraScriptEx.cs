using System.Collections.Immutable;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Internal;

/// <summary>
/// What the script manager needs from a script beyond IAuraScript: building it and fetching its packages.
/// </summary>
internal interface IAuraScriptEx : IAuraScript
{
    /// <summary>
    /// Builds every project of the script; throws a CompilationErrorException when one of them has errors.
    /// </summary>
    Task<(CompiledScriptData Compiled, Solution Solution)> Compile(CancellationToken cancellationToken);

    /// <summary>
    /// Downloads the packages when needed and returns the assemblies they bring.
    /// </summary>
    Task<ImmutableArray<PortableExecutableReference>> RestorePackages(ImmutableArray<CsharpPackageReference> packageReferences);
}
