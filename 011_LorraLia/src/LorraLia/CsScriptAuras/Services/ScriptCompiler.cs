/*
 * Turns user script text into C# source for the CS-Script Roslyn evaluator, then compiles and
 * loads that source as an executor. CreateScriptExecutor checks the text, collects default
 * namespaces plus each whole-line using directive in the script, strips those lines and fills a
 * template. The result carries the original text, the expanded code, the container and the
 * contexts. LoadExecutor references the loaded assemblies that hold the namespaces the expanded
 * code names, compiles it off the calling thread and injects the contexts. Loading reads the
 * expanded code, so expansion must come first.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CSScriptLib;
using DynamicData;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Services;

internal sealed class ScriptCompiler : IScriptCompiler
{
    /// <summary>
    /// Markers searched for in the templates below; each one is replaced, mostly with empty text,
    /// so none of them reaches the compiled code.
    /// </summary>
    private const string MiscCodeStart = "Misc code start placeholder";
    private const string MiscCodeEnd = "Misc code end placeholder";
    private const string UsingsStatementStart = "Using statements placeholder";
    private const string ScriptBody = "Script body placeholder";

    private static readonly IFluentLog Log = typeof(ScriptCompiler).PrepareLogger();
    /// <summary>
    /// Upper bound on the script length in characters, read once when the type is initialised;
    /// longer scripts are rejected before any expansion.
    /// </summary>
    private static readonly int MaxScriptLength = ResourceArrays.GetInt(16);
    /// <summary>
    /// Matches a using directive that fills a whole line and ends in a semicolon, with an optional
    /// alias prefix; group 2 holds the dotted namespace. For "using R = System.Reactive;" group 2
    /// is "System.Reactive", so the alias is not kept. Multiline makes ^ and $ apply to each line.
    /// </summary>
    private static readonly Regex UsingsRegex = new(@"^\s*using\s+([_\p{Ll}\p{Lu}][\p{L}\d_]+\s*\=\s*)*([_\p{Ll}\p{Lu}][\p{L}\d_]+(\.[_\p{Ll}\p{Lu}][\p{L}\d_]+)*);\s*$", RegexOptions.Multiline);

    /// <summary>
    /// Static and shared by every instance. It maps a namespace to the assemblies found for it at
    /// first lookup, and assemblies loaded later are not added to an existing entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IReadOnlyList<Assembly>> AssemblyCache = new();
    /// <summary>
    /// Maps each assembly to the namespaces of its types; GetReferenceAssemblies fills it lazily.
    /// </summary>
    private static readonly ConcurrentDictionary<Assembly, ISet<string>> AssemblyNamespaces = new();

    private readonly IUnityContainer container;
    private readonly ISharedContext sharedContext;

    public ScriptCompiler(ISharedContext sharedContext, IUnityContainer container)
    {
        this.sharedContext = sharedContext;
        this.container = container;
    }

    /// <summary>
    /// Expands the script but compiles nothing. The with copy adds this instance's container and
    /// shared context plus the given aura context.
    /// </summary>
    public async Task<ScriptDefinition> CreateScriptExecutor(string scriptFileContents, IAuraContext auraContext, IFluentLog log)
    {
        var compilationResult = await PrepareCompilation(scriptFileContents, MaxScriptLength, ProcessUserCode, log);
        return compilationResult with {Container = container, AuraContext = auraContext, SharedContext = sharedContext};
    }

    /// <summary>
    /// Same as the non-generic overload, except that the template closes ScriptExecutor over
    /// TAdditionalConstraint.
    /// </summary>
    public async Task<ScriptDefinition> CreateScriptExecutor<TAdditionalConstraint>(string scriptFileContents, IAuraContext auraContext, IFluentLog log)
    {
        var compilationResult = await PrepareCompilation(scriptFileContents, MaxScriptLength, ProcessUserCode<TAdditionalConstraint>, log);
        return compilationResult with {Container = container, AuraContext = auraContext, SharedContext = sharedContext};
    }

    public Task<ScriptExecutor> LoadExecutor(ScriptDefinition compilationResult, IFluentLog log)
    {
        return LoadExecutorInternal<ScriptExecutor>(compilationResult, log);
    }

    public Task<IScriptExecutor<TAdditionalConstraint>> LoadExecutor<TAdditionalConstraint>(ScriptDefinition compilationResult, IFluentLog log)
    {
        return LoadExecutorInternal<IScriptExecutor<TAdditionalConstraint>>(compilationResult, log);
    }

    private static string[] GetUsingStatements(string scriptFileContents)
    {
        // Namespaces every script gets without writing a using line.
        List<string> usings = new List<string>
        {
            typeof(ICancellableExecutor).Namespace,
            typeof(ISharedContext).Namespace,
            typeof(IAuraContext).Namespace,
            typeof(IObservableCache<,>).Namespace,
            typeof(IUnityContainer).Namespace,
            typeof(Scripting.UserSpace.ScriptExecutorBase).Namespace,
            typeof(System.Diagnostics.Process).Namespace,
            typeof(ObjectExtensions).Namespace,
            typeof(Enumerable).Namespace,
            typeof(Dictionary<,>).Namespace,
            typeof(Array).Namespace,
            typeof(ArrayList).Namespace,
            typeof(List<>).Namespace,
            typeof(BindingFlags).Namespace,
            typeof(OnTopReplica.ReactiveRectangle).Namespace,
            typeof(Task).Namespace,
            typeof(System.Threading.Thread).Namespace,
            typeof(System.Reactive.Linq.Observable).Namespace,
            typeof(AuraModelExtensions).Namespace,
            typeof(Shared.Model.IAuraCore).Namespace,
            typeof(IAuraTrigger).Namespace,
            typeof(IAuraAction).Namespace,
            typeof(IComplexAuraAction).Namespace,
            typeof(IComplexAuraTrigger).Namespace,
            typeof(IComplexAuraCore).Namespace,
            typeof(TordaLor.Native.IOverlayViewModel).Namespace,
        };

        // The user's using lines are added after the defaults. The template step removes them from
        // the body and emits them again from this list.
        foreach (Match match in UsingsRegex.Matches(scriptFileContents))
        {
            usings.Add(match.Groups[2].Value);
        }

        // Drops empty entries and duplicates, so a user using that repeats a default namespace is
        // emitted once.
        return usings.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
    }

    private async static Task<CompiledScript> PrepareCompilation(string fileContents, int maxScriptLength, Func<string, string[], string> userScriptProcessor, IFluentLog log)
    {
        try
        {
            using var benchmark = new BenchmarkTimer("Expand user code", log);
            log.Debug("Checking if dynamic compilation is supported");
            // Blank or whitespace-only scripts fail here, before the length check.
            if (string.IsNullOrWhiteSpace(fileContents))
            {
                throw new ArgumentException("Script code should not be empty");
            }

            if (fileContents.Length > maxScriptLength)
            {
                throw new ArgumentException($"Script is too long - {maxScriptLength} symbols allowed, current script length is {fileContents.Length}");
            }

            var targetFramework = GetUsingStatements(fileContents);
            // The processor gets the raw text and the merged namespace list. For a script "using
            // Foo.Bar; x();" on two lines, "using Foo.Bar;" joins the generated using block and
            // the body keeps x(); without the using line.
            var scriptCode = userScriptProcessor(fileContents, targetFramework);

            benchmark.Step("Script compiled");
            return new CompiledScript {UserCode = fileContents, ScriptCode = scriptCode};
        }
        catch (Exception ex)
        {
            // The failure is logged to the caller's log, and the original exception is rethrown
            // unchanged.
            log.Error("Failed to create script executor", ex);
            throw;
        }
    }

    private static string ProcessUserCode(string userCode, string[] usings)
    {
        // User using lines are removed so each namespace appears only once, in the generated block
        // above the body.
        userCode = UsingsRegex.Replace(userCode, string.Empty);
        // Replacements run in a fixed order and the body is inserted last, so placeholder text
        // inside the user's own code is left untouched.
        return @"//css_nuget TordaLor
//css_nuget TordaLor.Wpf
//css_nuget LorraLia.OnTopReplica
//css_nuget LorraLia.Shared
//css_nuget Microsoft.CodeAnalysis.CSharp
//css_nuget ReactiveUI
//css_nuget Rx-Main
//css_nuget System.ValueTuple
//Display executor entry type:lorralia.executor.impl.ScriptExecutor
Misc code start placeholder
Using start placeholder
Using statements placeholder
Using end placeholder
Script body placeholder
Misc code end placeholder
".Replace(MiscCodeStart, string.Empty)
            .Replace(MiscCodeEnd, string.Empty)
            .Replace("Using start placeholder", string.Empty)
            .Replace("Using end placeholder", string.Empty)
            .Replace(UsingsStatementStart, string.Join(Environment.NewLine, usings.Select(x => $"using {x};")))
            .Replace(ScriptBody, userCode);
    }

    private static string ProcessUserCode<TComplexConstraint>(string userCode, string[] usings)
    {
        userCode = UsingsRegex.Replace(userCode, string.Empty);
        // Adds one step to the non-generic overload: the executor type is closed with the
        // constraint's short Name. For a constraint type IFoo the text becomes
        // Generic.ScriptExecutor<IFoo>, so IFoo has to resolve through the emitted usings.
        return @"//css_nuget TordaLor 
//css_nuget TordaLor.Wpf
//css_nuget LorraLia.OnTopReplica
//css_nuget LorraLia.Shared
//css_nuget Microsoft.CodeAnalysis.CSharp
//css_nuget ReactiveUI
//css_nuget Rx-Main
//css_nuget System.ValueTuple
Misc code start placeholder
var compiledType = typeof(Generic.ScriptExecutor<>);
//Display executor entry type:lorralia.executor.impl.ScriptExecutor<TEXECUTOR>
Using start placeholder
Using statements placeholder
Using end placeholder
Script body placeholder
Misc code end placeholder
".Replace("Generic.ScriptExecutor<>", $"Generic.ScriptExecutor<{typeof(TComplexConstraint).Name}>")
            .Replace("//Display executor entry type:lorralia.executor.impl.ScriptExecutor<TEXECUTOR>", $"//Display executor entry type:lorralia.executor.impl.ScriptExecutor<{typeof(TComplexConstraint).Name}>")
            .Replace(MiscCodeStart, string.Empty)
            .Replace(MiscCodeEnd, string.Empty)
            .Replace("Using start placeholder", string.Empty)
            .Replace("Using end placeholder", string.Empty)
            .Replace(UsingsStatementStart, string.Join(Environment.NewLine, usings.Select(x => $"using {x};")))
            .Replace(ScriptBody, userCode);
    }

    private static ISet<string> GetAssemblyNamespaces(Assembly assembly)
    {
        try
        {
            // Types in the global namespace add a null entry to the set.
            return assembly.GetTypes().Select(x => new {type = x, typeNamespace = x.Namespace}).Select(x => x.typeNamespace).ToHashSet();
        }
        catch (Exception ex)
        {
            // If the types can't be read, the assembly gets an empty set. AssemblyNamespaces
            // caches that set, so the assembly is never matched for any namespace afterwards.
            Log.Warn($"Failed to load assembly {assembly}", ex);
            return new HashSet<string>();
        }
    }

    private static IReadOnlyList<Assembly> GetReferenceAssemblies(string @namespace)
    {
        // Scans every assembly now loaded in the app domain and keeps those that declare at least
        // one type in the namespace. The per-assembly sets are cached, so each assembly's types
        // are read once.
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(x => new {assembly = x, namespaces = AssemblyNamespaces.GetOrAdd(x, GetAssemblyNamespaces)})
            .Where(x => x.namespaces.Contains(@namespace))
            .Select(x => x.assembly)
            .ToArray();
    }
    
    private async static Task<TExecutor> LoadExecutorInternal<TExecutor>(ScriptDefinition compilationResult, IFluentLog log) where TExecutor : class, ICancellableExecutor
    {
        try
        {
            using var benchmark = new BenchmarkTimer("Construct executor", log);
            log.Debug($"Compiling user script...");
            benchmark.Step("Loading exact script");

            // Works on a clone so the references added below stay out of the shared evaluator.
            // Referencing from code is switched off, and references are added explicitly below.
            var evaluator = CSScript.RoslynEvaluator.Clone(true);
            evaluator.DisableReferencingFromCode = true;

            benchmark.Step("Preparing referencing assemblies");

            // Each namespace named in the expanded code is looked up once, ignoring case, and
            // mapped through AssemblyCache to its assemblies. Distinct stops an assembly shared by
            // several namespaces from being referenced twice.
            new CSharpParser(compilationResult.ScriptCode).RefNamespaces
                .ToHashSet(StringComparer.OrdinalIgnoreCase)
                .Select(x => AssemblyCache.GetOrAdd(x, GetReferenceAssemblies))
                .SelectMany(x => x)
                .Distinct()
                .ToArray()
                .ForEach(x => evaluator.ReferenceAssembly(x));
            
            // Compilation runs on the thread pool so the caller's thread is not held while Roslyn
            // builds the script.
            var executor = await Task.Run(() => evaluator.LoadCode<TExecutor>(compilationResult.ScriptCode));
            
            benchmark.Step("Configuring executor");
            // The contexts are set only after the instance exists, so an executor can't rely on
            // them in its constructor.
            executor.SetAuraContext(compilationResult.AuraContext);
            executor.SetSharedContext(compilationResult.SharedContext);
            executor.SetContainer(compilationResult.Container);
            benchmark.Step("Constructed");
            log.Debug($"User script loaded in {benchmark.Elapsed.TotalMilliseconds}ms");
            return executor;
        }
        catch (Exception ex)
        {
            log.Error("Failed to load script executor", ex);
            throw;
        }
    }

    /// <summary>
    /// Carries the original text and the expanded code from the first step, plus the container and
    /// contexts that the with copy in CreateScriptExecutor adds.
    /// </summary>
    private sealed record CompiledScript : ScriptDefinition
    {
        public string UserCode { get; init; }

        public string ScriptCode { get; init; }

        public IUnityContainer Container { get; init; }

        public IAuraContext AuraContext { get; init; }

        public ISharedContext SharedContext { get; init; }
    }
}
