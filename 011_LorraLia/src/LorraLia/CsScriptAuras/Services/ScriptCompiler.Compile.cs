/*
 * Turns a short user snippet into a full C# class and compiles it with the CS-Script Roslyn
 * evaluator into an executor object. The Prepare methods check the snippet and strip its using
 * directives. They wrap the remaining body in one of three class templates and return a record
 * that also carries the container, aura context and shared services. The Compile methods take that
 * record and reference only loaded assemblies that declare the namespaces the generated code
 * imports. They then load the class as the requested executor type and hand it those context
 * objects. Two static caches, namespace to assemblies and assembly to namespaces, are shared by
 * all instances, so each key is reflected over once per process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CSScriptLib;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptCompiler : IScriptCompiler
{
    private static readonly IFluentLog Log = typeof(ScriptCompiler).PrepareLogger();
    /// <summary>
    /// Checked in BuildCode against the raw snippet, so using directives count toward the 4096
    /// chars even though they are later moved out of the body.
    /// </summary>
    private static readonly int MaxUserCodeLength = 4096;
    /// <summary>
    /// Matches using directives only (plain, static or alias); using statements such as
    /// "using var x = ...;" or "using (...)" stay in the body. For "using System.Linq ;" it yields
    /// "System.Linq", and trailing spaces are trimmed by the \s* before the semicolon.
    /// </summary>
    private static readonly Regex MatchNamespacesRegex = new(@"\busing\s+(?<namespaceName>(?:static\s+)?(?!var\s)[\w.]+(?:\s*=\s*[\w.<>,\s]+?)?)\s*;", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    private readonly IUnityContainer container;
    private readonly IEyeSharedServices sharedContext;

    private static readonly ConcurrentDictionary<string, IReadOnlyList<Assembly>> UsingNamespacesCache = new();
    /// <summary>
    /// Filled lazily by CacheAssembly; an assembly whose types cannot be read is stored with an
    /// empty set, so it is not retried and never matches a namespace.
    /// </summary>
    private static readonly ConcurrentDictionary<Assembly, ISet<string>> AssemblyNamespaceCache = new();

    public ScriptCompiler(IEyeSharedServices sharedContext, IUnityContainer container)
    {
        this.sharedContext = sharedContext;
        this.container = container;
    }

    /// <summary>
    /// The record passed in must carry generated code whose class fits TExecutor, so the result of
    /// PrepareScript goes to CompileScript, and each PrepareFunction goes to the CompileFunction
    /// with the same type arguments.
    /// </summary>
    public Task<ScriptRunner> CompileScript(ScriptCompilationResult scriptCode, IFluentLog log)
    {
        return BuildScriptAsync<ScriptRunner>(scriptCode, log);
    }

    public Task<IScriptFunction<TResult>> CompileFunction<TResult>(ScriptCompilationResult scriptCode, IFluentLog log)
    {
        return BuildScriptAsync<IScriptFunction<TResult>>(scriptCode, log);
    }

    public Task<IScriptFunction<T1, TResult>> CompileFunction<T1, TResult>(ScriptCompilationResult scriptCode, IFluentLog log)
    {
        return BuildScriptAsync<IScriptFunction<T1, TResult>>(scriptCode, log);
    }

    public async Task<ScriptCompilationResult> PrepareScript(string userCode, IEyeContext auraContext, IFluentLog log)
    {
        var compiledScript = await BuildCode(userCode, MaxUserCodeLength, GenerateScriptActionCode, log);
        // The with expression copies the record and fills the context objects that
        // BuildScriptAsync later passes to SetArgs.
        return compiledScript with { Container = container, AuraContext = auraContext, SharedContext = sharedContext };
    }

    public async Task<ScriptCompilationResult> PrepareFunction<TResult>(string userCode, IEyeContext auraContext, IFluentLog log)
    {
        var compiledScript = await BuildCode(userCode, MaxUserCodeLength, GenerateScriptTypedActionCode<TResult>, log);
        return compiledScript with { Container = container, AuraContext = auraContext, SharedContext = sharedContext };
    }

    public async Task<ScriptCompilationResult> PrepareFunction<T, TResult>(string userCode, IEyeContext auraContext, IFluentLog log)
    {
        var compiledScript = await BuildCode(userCode, MaxUserCodeLength, GenerateScriptTypedFuncCode<T, TResult>, log);
        return compiledScript with { Container = container, AuraContext = auraContext, SharedContext = sharedContext };
    }

    private static string[] ExtractUsingNamespaces(string code)
    {
        // Default namespaces come first, then the snippet's directives; Distinct drops repeats,
        // e.g. "using System.Linq;" adds nothing if the defaults already list System.Linq, and
        // empty captures are filtered out.
        var result = ScriptNamespacesHelper.GetNamespaces().ToList();

        foreach (Match match in MatchNamespacesRegex.Matches(code))
        {
            // The capture keeps the directive's modifier or alias text, e.g. "static System.Math"
            // or "Json = Newtonsoft.Json", so re-emitting "using {x};" rebuilds the original
            // directive.
            result.Add(match.Groups["namespaceName"].Value);
        }

        return result.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
    }

    private static string GenerateScriptActionCode(string userCode, string[] usings)
    {
        // Using directives are not legal inside a method body, so they are removed here and
        // re-emitted at the top of the file from the usings array.
        userCode = MatchNamespacesRegex.Replace(userCode, string.Empty);

        // {userCode} is replaced last, so placeholder-like text inside the snippet is not touched
        // by the earlier replacements.
        var template = @"{usings}

        namespace LorraLia.Code
        {
            using System;

            public class ScriptAction : {BaseType}, {Interface}
            {
                public void Execute()
                {
                    {userCode}
                }
            }
        }
            ".Replace("{BaseType}", "LorraLia.CsScriptAuras.Scripting.ScriptRunner")
            .Replace("{Interface}", "LorraLia.CsScriptAuras.Scripting.IScriptExecutor")
            .Replace("{usings}", string.Join(Environment.NewLine, usings.Select(x => $"using {x};")))
            .Replace("{userCode}", userCode);

        return template;
    }

    /// <summary>
    /// The type arguments are written with Type.Name, the short name, e.g. int becomes
    /// "ScriptTypedFunc&lt;Int32&gt;", which resolves only through an imported namespace such as
    /// the template's "using System;".
    /// </summary>
    private static string GenerateScriptTypedActionCode<T>(string userCode, string[] usings)
    {
        // Because Execute returns dynamic, the snippet must return a value on every path or the
        // generated class will not compile.
        userCode = MatchNamespacesRegex.Replace(userCode, string.Empty);

        var template = @"{usings}

        namespace LorraLia.Code
        {
            using System;

            public class ScriptAction : {BaseType}, {Interface}
            {
                public dynamic Execute()
                {
                    {userCode}
                }
            }
        }
            ".Replace("{BaseType}", "ScriptTypedFunc<" + typeof(T).Name + ">")
            .Replace("{Interface}", "LorraLia.CsScriptAuras.Scripting.IScriptFunction<" + typeof(T).Name + ">")
            .Replace("{usings}", string.Join(Environment.NewLine, usings.Select(x => $"using {x};")))
            .Replace("{userCode}", userCode);

        return template;
    }

    /// <summary>
    /// Both types are written with FullName, so they resolve without extra usings, and the snippet
    /// reads its input through the parameter Arg1.
    /// </summary>
    private static string GenerateScriptTypedFuncCode<T, TResult>(string userCode, string[] usings)
    {
        userCode = MatchNamespacesRegex.Replace(userCode, string.Empty);

        var template = @"{usings}

        namespace LorraLia.Code
        {
            using System;

            public class ScriptAction : {BaseType}, {Interface}
            {
                public dynamic Execute({Arg1} Arg1)
                {
                    {userCode}
                }
            }
        }
            "
            .Replace("{BaseType}", "ScriptTypedFunc<" + typeof(TResult).FullName + ">")
            .Replace("{Arg1}", typeof(T).FullName ?? "")
            .Replace("{Interface}", $"LorraLia.CsScriptAuras.Scripting.IScriptFunction<{typeof(T).FullName}, {typeof(TResult).FullName}>")
            .Replace("{usings}", string.Join(Environment.NewLine, usings.Select(x => $"using {x};")))
            .Replace("{userCode}", userCode);

        return template;
    }

    private static async Task<CompiledScript> BuildCode(
        string userCode,
        int maxUserCodeLength,
        Func<string, string[], string> codeGenerator,
        IFluentLog log)
    {
        try
        {
            using var elapsedTimer = new BenchmarkTimer("Script creation", log);
            log.Debug("Normalizing code");
            // Empty or whitespace-only input is rejected before any generation, and the length
            // limit is checked next, on the raw snippet.
            if (string.IsNullOrWhiteSpace(userCode))
            {
                throw new ArgumentException("UserCode is null or empty");
            }

            if (userCode.Length > maxUserCodeLength)
            {
                throw new ArgumentException($"UserCode is too large - {userCode.Length}, expected maximum {maxUserCodeLength} chars");
            }

            // Namespaces are read from the original snippet, before the generator strips the
            // directives from it.
            var namespaces = ExtractUsingNamespaces(userCode);
            var generatedCode = NormalizeScriptCode(codeGenerator(userCode, namespaces));
            elapsedTimer.Step("Code generated");
            // Container and context properties stay unset here; the Prepare methods fill them with
            // a with expression.
            return new CompiledScript { UserCode = userCode, ScriptCode = generatedCode };
        }
        catch (Exception e)
        {
            // The exception is logged and rethrown unchanged, so callers still see the
            // ArgumentException from validation.
            log.Error("Failed to build script code", e);
            throw;
        }
    }

    private async Task<TExecutor> BuildScriptAsync<TExecutor>(ScriptCompilationResult scriptCode, IFluentLog log)
        where TExecutor : class, IScriptExecutor
    {
        try
        {
            using var timer = new BenchmarkTimer("BuildScript", log);
            log.Debug($"Initializing CSScriptEvaluator");
            timer.Step("Creating evaluator");
            // Each build works on its own evaluator copy, so the references added below go to that
            // copy alone; referencing from script code is switched off so only those references
            // apply.
            var evaluator = CSScript.RoslynEvaluator.Clone(true);
            evaluator.DisableReferencingFromCode = true;
            timer.Step("Configuring script usings");
            // The set ignores case, so "System" and "system" in the generated code lead to a
            // single cache lookup.
            var loadedUsingNamespaces = new CSScriptLib.CSharpParser(scriptCode.ScriptCode).RefNamespaces.ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Each namespace maps to every loaded assembly that declares a type in it, and the
            // union is referenced once per assembly; a namespace no loaded assembly declares adds
            // nothing. A cached entry keeps the assembly list from its first lookup.
            loadedUsingNamespaces
                .Select(x => UsingNamespacesCache.GetOrAdd(x, CacheAssembly))
                .SelectMany(x => x)
                .Distinct()
                .ToArray()
                .ForEach(x => evaluator.ReferenceAssembly(x));
            // Compilation runs on the thread pool so the caller is not blocked; LoadCode compiles
            // the class and returns an instance typed as TExecutor.
            var script = await Task.Run(() => evaluator.LoadCode<TExecutor>(scriptCode.ScriptCode));
            timer.Step("BuildScript");
            // The instance receives the container and contexts that the Prepare step stored in the
            // record.
            script.SetArgs(new ScriptExecutorArgs(scriptCode.Container, scriptCode.SharedContext, scriptCode.AuraContext));
            timer.Step("Script arguments set");
            log.Debug(() => $"Script is ready: {timer}");
            return script;
        }
        catch (Exception e)
        {
            // The full generated source is logged so the failing line can be matched against the
            // compiler error.
            log.Warn($"Failed to build script:{Environment.NewLine}{scriptCode.ScriptCode}", e);
            throw;
        }
    }

    private static ISet<string> BuildNamespacesFromAssembly(Assembly assembly)
    {
        try
        {
            // Types in the global namespace add null to the set; GetTypes throws when it cannot
            // load all types of an assembly, which the catch below turns into an empty set.
            return assembly.GetTypes().Select(x => new { Type = x, typeNamespace = x.Namespace }).Select(x => x.typeNamespace).ToHashSet();
        }
        catch (Exception ex)
        {
            Log.Warn($"Failed to build namespaces from for assembly {assembly}", ex);
            return new HashSet<string>();
        }
    }

    private static IReadOnlyList<Assembly> CacheAssembly(string @namespace)
    {
        // Scans every assembly loaded in the domain at call time and fills the per-assembly cache
        // as a side effect; the array is a snapshot kept by UsingNamespacesCache.
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(x => new {assembly = x, namespaces = AssemblyNamespaceCache.GetOrAdd(x, BuildNamespacesFromAssembly)})
            .Where(x => x.namespaces.Contains(@namespace))
            .Select(x => x.assembly)
            .ToArray();
    }

    /// <summary>
    /// Holds both the raw snippet and the generated source alongside the context objects; deriving
    /// from ScriptCompilationResult lets Prepare return it and copy it with a with expression.
    /// </summary>
    private sealed record CompiledScript : ScriptCompilationResult
    {
        public string UserCode { get; init; }

        public string ScriptCode { get; init; }

        public IUnityContainer Container { get; init; }

        public IEyeContext AuraContext { get; init; }

        public IEyeSharedServices SharedContext { get; init; }
    }
}
