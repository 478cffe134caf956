/*
 * Collects solution mutations registered by script visitors at document, project or solution scope
 * and applies them through GetMutatedSolution.
 */
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Mutations;

public interface IAuraScriptMutationManager : IDisposable
{
    public long AppliedRevision { get; }

    /// <summary>
    /// Each callback takes a Solution and a token and returns a new Solution asynchronously. The
    /// returned IDisposable is the handle for that registration, and debugName is optional.
    /// </summary>
    IDisposable RegisterDocumentTextChange(
        IAuraScriptVisitor owner,
        DocumentId documentId,
        Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync,
        string? debugName = null
    );

    IDisposable RegisterProjectChange(
        IAuraScriptVisitor owner,
        ProjectId projectId,
        Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync,
        string? debugName = null
    );

    IDisposable RegisterSolutionChange(
        IAuraScriptVisitor owner,
        Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync,
        string? debugName = null
    );

    Task<Solution> GetMutatedSolution(Solution solution, CancellationToken cancellationToken = default);
}
