/*
 * Runs a compiled script through a static entry method that takes the submission array and returns
 * a Task<T>. The constructor resolves the assembly, type and method named in CompiledAssemblyData
 * and builds the delegate once. Each RunAsync passes a fresh array with the globals in slot 0, and
 * the entry method places that run's script instance in slot 1. The first instance seen has its
 * public members logged at debug level.
 */
using System.Reflection;
using LorraLia.Repl.Scaffolding;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Internal;

internal sealed class LegacyCompiledCsharpScriptExecutor<T> : IAuraScriptExecutor<T>
{
    private readonly Func<object?[], Task<T>> executeFunc;
    private readonly AtomicFlag scriptAnalysisIsDone = new();

    public LegacyCompiledCsharpScriptExecutor(IFluentLog log, ScriptingAssemblyLoadContext assemblyLoadContext, CompiledAssemblyData entryPointData)
    {
        Log = log;
        AssemblyLoadContext = assemblyLoadContext;
        Log.Info($"Initializing script executor, alc: {assemblyLoadContext}, entry point: {entryPointData}");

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

        var entryPointMethod = EntryPointType.GetDeclaredMethod(entryPointData.EntryPointMethodName);
        if (entryPointMethod == null)
        {
            throw new ArgumentException($"Failed to get method {entryPointData.EntryPointMethodName} from type {entryPointType} in assembly {assembly}");
        }
        
        EntryPointMethod = entryPointMethod;
        // Created without a target, so the entry method must be static and take one object?[].
        // CreateDelegate throws if the signature does not match Func<object?[], Task<T>>.
        executeFunc = entryPointMethod.CreateDelegate<Func<object?[], Task<T>>>();
    }

    public IFluentLog Log { get; }
    
    public ScriptingAssemblyLoadContext AssemblyLoadContext { get; }
    public Assembly EntryPointAssembly { get; }
    public TypeInfo EntryPointType { get; }
    public MethodInfo EntryPointMethod { get; }

    public async Task<AuraScriptState<T>> RunAsync(
        object globals,
        CancellationToken cancellationToken)
    {
        // A new array per run means each call gets its own script instance; nothing from a
        // previous run's slot 1 is reused.
        var globalsWrapper = new object[] { globals, null! };
        var scriptExecutionTask = executeFunc(globalsWrapper);
        // Read before the task is awaited, so the entry method must store the instance in slot 1
        // before it returns its task.
        var scriptInstance = globalsWrapper[1];
        if (scriptInstance == null)
        {
            throw new Exception($"Invalid state, could not locate Script instance in Submissions array");
        }
        
        // Analysis runs only on the call where Set returns true. It happens before the await,
        // while the script may still be running.
        if (scriptAnalysisIsDone.Set())
        {
            AnalyzeScriptInstance(scriptInstance);
        }
        
        // A failure inside the script surfaces here as the awaited exception, after any analysis
        // logging.
        var result = await scriptExecutionTask.ConfigureAwait(false);
        
        return new AuraScriptState<T>(result);
    }

    private void AnalyzeScriptInstance(object scriptInstance)
    {
        Log.Debug($"Analyzing script, instance: {scriptInstance}");
        // Reflection lists only public instance members of the script's runtime type.
        var methods = scriptInstance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
        var properties = scriptInstance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
        var fields = scriptInstance.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

        Log.Debug($"Script has following methods:\n\t{methods.Select(x => x).DumpToNamedTable("Public methods", "\n\t")}");
        Log.Debug($"Script has following properties:\n\t{properties.Select(x => x).DumpToNamedTable("Public properties", "\n\t")}");
        Log.Debug($"Script has following fields:\n\t{methods.Select(x => x).DumpToNamedTable("Public methods", "\n\t")}\n\t\n\t{properties.Select(x => x).DumpToNamedTable("Public properties", "\n\t")}\n\t\n\t{fields.Select(x => x).DumpToNamedTable("Public properties", "\n\t")}");
    }
}
