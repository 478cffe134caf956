/*
 * Runs a script compiled into an assembly already loaded in a ScriptingAssemblyLoadContext. The
 * constructor finds the assembly, the entry type, its object[] constructor and the initialization
 * method, and throws ArgumentException when the assembly, type or method is missing. The first
 * RunAsync builds the script object under a semaphore, binds the initialization method to it as a
 * delegate and runs each visitor's one-time setup, keeping the trackers they return. Later runs
 * reuse that object and delegate. Every run calls each tracker's OnEnter, awaits the script, then
 * calls OnExit even if the script throws.
 */
using System.Collections.Immutable;
using System.Reflection;
using System.Runtime.CompilerServices;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Visitors;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Internal;

internal sealed class CompiledCsharpScriptExecutor<T> : IAuraScriptExecutor<T>
{
    private const string InitializationMethodName = "<Initialize>";
    private readonly ImmutableArray<IAuraScriptRuntimeVisitor> visitors;
    private readonly CompiledAssemblyData entryPointData;
    private Func<Task<T>>? executeFunc;
    private object? scriptObject;
    private object? globalsObject;
    private readonly SemaphoreSlim semaphore = new(initialCount: 1, maxCount: 1);
    private readonly List<IAuraScriptExecutionTracker> trackers = [];

    public CompiledCsharpScriptExecutor(
        IFluentLog log,
        ImmutableArray<IAuraScriptRuntimeVisitor> visitors,
        ScriptingAssemblyLoadContext assemblyLoadContext,
        CompiledAssemblyData entryPointData)
    {
        this.entryPointData = entryPointData;
        // Sorted highest Priority first, which fixes the order of visitor setup and therefore of
        // the trackers' OnEnter and OnExit calls.
        this.visitors = visitors.OrderByDescending(x => x.Priority).ToImmutableArray();
       
        Log = log;
        AssemblyLoadContext = assemblyLoadContext;
        Log.Info($"Initializing script executor, alc: {assemblyLoadContext}, entry point: {entryPointData}");

        // Matches by simple assembly name; if several loaded assemblies share it, the first in the
        // context's sequence is used.
        var assembly = assemblyLoadContext.Assemblies.FirstOrDefault(x => x.GetName().Name == entryPointData.AssemblyName);
        if (assembly == null)
        {
            throw new ArgumentException("Assembly load context must contain pre-loaded assembly " + entryPointData.AssemblyName + ", but it did not");
        }
        
        EntryPointAssembly = assembly;
        var entryPointType = assembly.GetType(entryPointData.EntryPointTypeName, throwOnError: true, ignoreCase: false);
        if (entryPointType == null)
        {
            throw new ArgumentException($"Failed to get type {entryPointData.EntryPointTypeName} from assembly {assembly}");
        }
        EntryPointType = entryPointType.GetTypeInfo();

        // EnsureExecutorIsReady invokes this single-object[] constructor with the submission
        // states array.
        EntryPointConstructor = entryPointType.GetConstructorOrThrow(typeof(object[]));

        // Found by the fixed name InitializationMethodName. GetDeclaredMethod sees only members
        // declared on this type, not inherited ones.
        var entryPointMethod = EntryPointType.GetDeclaredMethod(InitializationMethodName);
        if (entryPointMethod == null)
        {
            throw new ArgumentException($"Failed to get method {entryPointData.EntryPointMethodName} from type {entryPointType} in assembly {assembly}");
        }
        
        EntryPointMethod = entryPointMethod;
    }
    
    public IFluentLog Log { get; }
    
    public ScriptingAssemblyLoadContext AssemblyLoadContext { get; }
    
    public Assembly EntryPointAssembly { get; }
    
    public TypeInfo EntryPointType { get; }
    
    public MethodInfo EntryPointMethod { get; }
    public ConstructorInfo EntryPointConstructor { get; }

    /// <summary>
    /// Because the delegate is bound to one script object, every run executes against the same
    /// instance, so state kept in its fields carries over between runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public async Task<AuraScriptState<T>> RunAsync(object globals, CancellationToken cancellationToken)
    {
        await EnsureExecutorIsReady(globals).ConfigureAwait(false);

        // Read into a local so the null check and the call use the same delegate.
        var scriptExecuteFunc = executeFunc;
        if (scriptExecuteFunc == null)
        {
            throw new InvalidStateException("Script executor should've been created at this point");
        }
        if (scriptObject == null)
        {
            throw new InvalidStateException("Script object should've been created at this point");
        }
        
        // If any OnEnter throws, the try block is never entered and no OnExit runs. Once the
        // script starts, OnExit runs in the same order, not reversed.
        foreach (var tracker in trackers)
        {
            tracker.OnEnter();
        }

        try
        {
            var scriptTask = scriptExecuteFunc();
            var scriptResult = await scriptTask.ConfigureAwait(false);
            return new AuraScriptState<T>(scriptResult);
        }
        finally
        {
            foreach (var tracker in trackers)
            {
                tracker.OnExit();
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private async Task EnsureExecutorIsReady(object globals)
    {
        if (scriptObject == null)
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (scriptObject == null)
                {
                    // Slot 0 carries the globals. The constructor is expected to store the new
                    // submission object in slot 1, and the check below throws ArgumentException if
                    // it did not.
                    object[] submissionStates = new object[] { globals, null! };
                    var scriptObject = EntryPointConstructor.Invoke(new object?[] {submissionStates});
                    if (submissionStates[1] != scriptObject)
                    {
                        throw new ArgumentException($"Script Globals should have been assigned to Submissions at slot #1");
                    }

                    executeFunc = EntryPointMethod.CreateDelegate<Func<Task<T>>>(scriptObject);
                    // Cleared so a retry after a failed setup does not keep trackers from the
                    // earlier attempt.
                    trackers.Clear();

                    foreach (var visitor in visitors)
                    {
                        // If a visitor throws here, the script object is not yet published, so the
                        // next call builds it again and reruns every visitor.
                        var tracker = await visitor.OneTimeSetupScript(scriptObject, globals).ConfigureAwait(false);
                        // A visitor that returns no tracker takes part in setup only and is not
                        // called around each run.
                        if (tracker != null)
                        {
                            trackers.Add(tracker);
                        }
                    }

                    // Set only after the delegate has been created and every visitor has run, so a
                    // failure above leaves the executor uninitialised and the next call retries.
                    this.scriptObject = scriptObject;
                }
            }
            finally
            {
                // Released in finally so a throwing constructor or visitor does not leave later
                // callers waiting forever.
                semaphore.Release();
            }
        }
        if (globalsObject != null && globalsObject != globals)
        {
            throw new ArgumentException($"Script Globals have already been initialized, current value: {globalsObject}, provided: {globals} (they have different Refs)");
        }
        if (executeFunc == null)
        {
            throw new InvalidStateException("Script should've been created at this point");
        }
    }
}
