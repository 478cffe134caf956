using System.Reactive.Disposables;
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Mutations;

/// <summary>
/// Keeps the registered mutations in registration order and applies them all, in that order, to the solution it is
/// given; a mutation whose handle is disposed is no longer applied.
/// </summary>
internal sealed class AuraScriptMutationManager : IAuraScriptMutationManager
{
    private readonly object gate = new();
    private readonly List<Registration> registrations = new();
    private long appliedRevision;

    private sealed record Registration(IAuraScriptVisitor Owner, Func<Solution, CancellationToken, ValueTask<Solution>> MutateAsync, string DebugName);

    public long AppliedRevision => Interlocked.Read(ref appliedRevision);

    public IDisposable RegisterDocumentTextChange(IAuraScriptVisitor owner, DocumentId documentId, Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync, string debugName = null)
    {
        return Register(owner, mutateAsync, debugName ?? $"Document {documentId}");
    }

    public IDisposable RegisterProjectChange(IAuraScriptVisitor owner, ProjectId projectId, Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync, string debugName = null)
    {
        return Register(owner, mutateAsync, debugName ?? $"Project {projectId}");
    }

    public IDisposable RegisterSolutionChange(IAuraScriptVisitor owner, Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync, string debugName = null)
    {
        return Register(owner, mutateAsync, debugName ?? "Solution");
    }

    public async Task<Solution> GetMutatedSolution(Solution solution, CancellationToken cancellationToken = default)
    {
        Registration[] toApply;
        lock (gate)
        {
            toApply = registrations.ToArray();
        }

        var result = solution;
        foreach (var registration in toApply)
        {
            cancellationToken.ThrowIfCancellationRequested();
            result = await registration.MutateAsync(result, cancellationToken).ConfigureAwait(false);
            Interlocked.Increment(ref appliedRevision);
        }

        return result;
    }

    public void Dispose()
    {
        lock (gate)
        {
            registrations.Clear();
        }
    }

    private IDisposable Register(IAuraScriptVisitor owner, Func<Solution, CancellationToken, ValueTask<Solution>> mutateAsync, string debugName)
    {
        var registration = new Registration(owner, mutateAsync, debugName);
        lock (gate)
        {
            registrations.Add(registration);
        }

        return Disposable.Create(() =>
        {
            lock (gate)
            {
                registrations.Remove(registration);
            }
        });
    }
}
