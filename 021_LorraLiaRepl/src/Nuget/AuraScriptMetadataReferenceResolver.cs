/*
 * Resolves a script reference directive by asking each of the script's visitors in turn and
 * accepting exactly one visitor's answer. Each visitor's asynchronous resolver runs on the thread
 * pool while the caller blocks for its result, because MetadataReferenceResolver.ResolveReference
 * is synchronous. Visitors that return default or empty arrays are ignored. Answers from two or
 * more visitors, or a single answer with several references, are logged as warnings and rethrown
 * as exceptions.
 */
using System.Collections.Immutable;
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Nuget;

internal sealed class AuraScriptMetadataReferenceResolver : MetadataReferenceResolver
{
    private static readonly IFluentLog Log = typeof(AuraScriptMetadataReferenceResolver).PrepareLogger();
    
    private readonly IAuraScript script;

    public AuraScriptMetadataReferenceResolver(IAuraScript script)
    {
        this.script = script;
    }
        
    /// <summary>
    /// False tells the compiler not to ask this resolver for assemblies that resolved references
    /// depend on but that are missing.
    /// </summary>
    public override bool ResolveMissingAssemblies => false;   
        
    /// <summary>
    /// Every comparison reports inequality, even against the same instance, while every instance
    /// returns the same hash code.
    /// </summary>
    public override bool Equals(object other)
    {
        return false;
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public override ImmutableArray<PortableExecutableReference> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties)
    {
        var resolvedReferences = new Dictionary<IAuraScriptVisitor, ImmutableArray<PortableExecutableReference>>();

        foreach (var scriptVisitor in script.Visitors)
        {
            // The completion source carries either the visitor's result or its exception. The
            // blocking GetResult below therefore rethrows the visitor's own exception rather than
            // an AggregateException.
            var tcs = new TaskCompletionSource<ImmutableArray<PortableExecutableReference>>();
            Task.Run(async () =>
                     {
                         try
                         {
                             var rv = await scriptVisitor.ResolveReference(reference, baseFilePath, properties).ConfigureAwait(false);
                             tcs.SetResult(rv);
                         }
                         catch (Exception ex)
                         {
                             tcs.SetException(ex);
                         }
                     });
            // Blocks until this visitor finishes. The visitor runs on a thread-pool thread, so it
            // does not need the calling thread to make progress.
            var preResult = tcs.Task.GetAwaiter().GetResult();
            if (!preResult.IsDefaultOrEmpty)
            {
                resolvedReferences[scriptVisitor] = preResult;
            }
        }

        var result = resolvedReferences.Where(x => !x.Value.IsDefaultOrEmpty).ToArray();
        // With zero answers the result is Empty, meaning nothing resolved. With one answer it is
        // that visitor's array. With two answers, for example two package sources both matching,
        // the local function logs and throws ArgumentException.
        var rr = result.Length switch
                 {
                     <= 0 => ImmutableArray<PortableExecutableReference>.Empty,
                     1 => result[0].Value,
                     _ => ThrowAmbiguousReferenceDetected(reference, baseFilePath, result)
                 };
        // A single visitor may still return several references for one directive; that case is
        // logged as a table and rejected.
        if (rr.Length > 1)
        {
            Log.Warn($"Multiple packages resolved from a single directive '{reference}', this is not supported by CommonReferenceManager\n\t" +
                     rr.DumpToTable("\n\t"));
            throw new NotSupportedException($"Multiple packages resolved from a single directive '{reference}', this is not supported by CommonReferenceManager");
        }

        return rr;

        ImmutableArray<PortableExecutableReference> ThrowAmbiguousReferenceDetected(string reference, string baseFilePath, KeyValuePair<IAuraScriptVisitor, ImmutableArray<PortableExecutableReference>>[] keyValuePairs)
        {
            Log.Warn($"Conflict detected while resolving reference '{reference}' (base: {baseFilePath}): {keyValuePairs.DumpToString()}");
            throw new ArgumentException($"Conflict detected while resolving reference '{reference}' (base: {baseFilePath}): {keyValuePairs.DumpToString()}");
        }
    }
}
