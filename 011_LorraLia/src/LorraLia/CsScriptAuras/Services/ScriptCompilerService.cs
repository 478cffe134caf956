/*
 * Turns user-written C# snippets into compiled script objects in two stages. The Prepare methods
 * validate a snippet, gather the namespaces to import, wrap the snippet in a generated template
 * and return an immutable request that also carries the DI container, the shared context and the
 * aura context. The Compile methods take that request, reference every loaded assembly that
 * defines a namespace the generated code imports, compile it with a cloned CS-Script Roslyn
 * evaluator and pass the three contexts to the resulting executor. Lookups from namespace to
 * assemblies, and from assembly to namespaces, are cached in static dictionaries shared by all
 * instances.
 */
using System.Text.RegularExpressions;
using Unity;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using CSScriptLib;
using LorraLia.CsScriptAuras.Helpers;
using LorraLia.CsScriptAuras.Hooks;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptCompilerService : IScriptCompilerService
{
    private static readonly IFluentLog Log = typeof(ScriptCompilerService).PrepareLogger();
    /// <summary>
    /// Upper bound on snippet length in characters, checked before any code generation.
    /// </summary>
    private static readonly int MaxUserCodeLength = 10000;
    /// <summary>
    /// With ExplicitCapture only named groups capture. The same pattern both collects import
    /// namespaces from user code and strips those matches from the body before templating.
    /// </summary>
    private static readonly Regex NamespaceImportRegex = new Regex(StringResolver.GetString(3941), RegexOptions.ExplicitCapture | RegexOptions.Singleline);
    private readonly IUnityContainer container;
    private readonly ISharedContext sharedContext;
    /// <summary>
    /// Namespace lookups are case-insensitive here. Once a namespace is cached its assembly list is
    /// never recomputed, so assemblies loaded afterwards are not added to it.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IReadOnlyList<Assembly>> AssembliesByNamespace = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds one namespace set per assembly, including the empty set stored when the assembly's
    /// types cannot be enumerated.
    /// </summary>
    private static readonly ConcurrentDictionary<Assembly, ISet<string>> NamespacesByAssembly = new();

    public ScriptCompilerService(ISharedContext sharedContext, IUnityContainer container)
    {
        this.sharedContext = sharedContext;
        this.container = container;
    }

    /// <summary>
    /// Expects a script returned by one of the Prepare methods, because the contexts it carries are
    /// passed to the executor after compilation.
    /// </summary>
    public async Task<ScriptRunner> CompileAsync(IPreparedScript script, IFluentLog log)
    {
        return await LoadExecutorAsync<ScriptRunner>(script, log);
    }

    public async Task<IScriptFunction<TResult>> CompileAsync2<TResult>(IPreparedScript script, IFluentLog log)
    {
        return await LoadExecutorAsync<IScriptFunction<TResult>>(script, log);
    }

    public async Task<IScriptFunction<T, TResult>> CompileAsync2<T, TResult>(IPreparedScript script, IFluentLog log)
    {
        return await LoadExecutorAsync<IScriptFunction<T, TResult>>(script, log);
    }

    public async Task<IPreparedScript> PrepareScriptAsync(string userCode, IAuraContext auraContext, IFluentLog log)
    {
        var request = await GenerateScriptAsync(userCode, MaxUserCodeLength, GenerateScriptCode, log);
        // A record copy that keeps the generated code and fills in the service's container and
        // contexts.
        return request with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    public async Task<IPreparedScript> PrepareFunctionAsync<TResult>(string userCode, IAuraContext auraContext, IFluentLog log)
    {
        // Here the single-parameter generator is bound with T = TResult.
        var request = await GenerateScriptAsync(userCode, MaxUserCodeLength, GenerateFunctionCode<TResult>, log);
        return request with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    public async Task<IPreparedScript> PrepareFunctionAsync<T, TResult>(string userCode, IAuraContext auraContext, IFluentLog log)
    {
        var request = await GenerateScriptAsync(userCode, MaxUserCodeLength, GenerateFunctionCode<T, TResult>, log);
        return request with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    /// <summary>
    /// Validates the snippet, builds the import list, runs the chosen template generator and passes
    /// the output through InjectScriptCode. The original snippet and the final code are kept side
    /// by side.
    /// </summary>
    private static async Task<ScriptCompilationRequest> GenerateScriptAsync([NotNull] string userCode, int maxUserCodeLength, [NotNull] Func<string, string[], string> codeGenerator, [NotNull] IFluentLog log)
    {
        try
        {
            using var benchmark = new BenchmarkTimer(StringResolver.GetString(8140), log, StringResolver.GetString(8158));
            log.Debug(StringResolver.GetString(8165));
            if (string.IsNullOrWhiteSpace(userCode))
            {
                throw new ArgumentException(StringResolver.GetString(8177));
            }
            // For example, a 10,001-character snippet against the limit of 10,000 throws, and the
            // message includes both numbers.
            if (userCode.Length > maxUserCodeLength)
            {
                throw new ArgumentException($"{StringResolver.GetString(8068)}{maxUserCodeLength}{StringResolver.GetString(8127)}{userCode.Length}");
            }
            var additionalNamespaces = GetAdditionalNamespaces(userCode);
            var codeGeneratorResult = codeGenerator(userCode, additionalNamespaces);
            var injectedScriptCode = InjectScriptCode(codeGeneratorResult);
            benchmark.Step(StringResolver.GetString(8114));
            return new()
            {
                UserCode = userCode,
                ScriptCode = injectedScriptCode
            };
        }
        catch (Exception e)
        {
            // Errors are logged and then rethrown unchanged, so callers still see the original
            // exception.
            log.Error(StringResolver.GetString(7747), e);
            throw;
        }
    }

    /// <summary>
    /// Shared by all Compile overloads. TExecutor selects the interface that CS-Script's LoadCode
    /// instantiates from the generated class.
    /// </summary>
    private static async Task<TExecutor> LoadExecutorAsync<TExecutor>([NotNull] IPreparedScript scriptCode, [NotNull] IFluentLog log) where TExecutor : class, IScriptExecutor
    {
        try
        {
            using var benchmark = new BenchmarkTimer(StringResolver.GetString(7337), log, StringResolver.GetString(7352));
            log.Debug(StringResolver.GetString(8008));
            benchmark.Step(StringResolver.GetString(8025));
            // Passing true to Clone copies the global evaluator's referenced assemblies into an
            // independent evaluator, so per-script references never reach the shared one.
            IEvaluator evaluator = CSScript.RoslynEvaluator.Clone(true);
            // Blocks directives inside the script from adding their own assembly references, so
            // only the references added below apply.
            evaluator.DisableReferencingFromCode = true;
            benchmark.Step(StringResolver.GetString(8057));
            // Parses the generated code, not the raw snippet, so template imports and user imports
            // are both resolved.
            var namespaces = new CSharpParser(scriptCode.ScriptCode).RefNamespaces.ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Each namespace maps to every loaded assembly defining a type in it. The union is
            // de-duplicated before it is referenced.
            var namespaceAssemblies = namespaces.Select(x => AssembliesByNamespace.GetOrAdd(x, FindAssembliesByNamespace)).SelectMany(x => x).Distinct().ToArray();
            namespaceAssemblies.ForEach(x => evaluator.ReferenceAssembly(x));
            // Roslyn compilation is synchronous and CPU-bound, so it runs on the thread pool to
            // keep the caller's thread free.
            var script = await Task.Run(() => evaluator.LoadCode<TExecutor>(scriptCode.ScriptCode));
            benchmark.Step(StringResolver.GetString(7337));
            // The executor receives the container and contexts only after successful compilation.
            script.SetArgs(new ScriptExecutorArgs(scriptCode.Container, scriptCode.SharedContext, scriptCode.AuraContext));
            benchmark.Step(StringResolver.GetString(7964));
            log.Debug(() => StringResolver.GetString(4196));
            return script;
        }
        catch (Exception e)
        {
            // The warning includes the full generated code, which helps diagnose compile errors.
            log.Warn(StringResolver.GetString(7978) + scriptCode.ScriptCode, e);
            throw;
        }
    }

    /// <summary>
    /// Starts from the default namespaces supplied by ScriptNamespacesHelper and appends the named
    /// capture of every regex match.
    /// </summary>
    private static string[] GetAdditionalNamespaces([NotNull] string userCode)
    {
        var result = ScriptNamespacesHelper.GetNamespaces().ToList();
        foreach (Match match in NamespaceImportRegex.Matches(userCode))
        {
            result.Add(match.Groups[StringResolver.GetString(6019)].Value);
        }
        // Removes empty captures and duplicates; the comparison here is case-sensitive.
        return result.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
    }

    private static string GenerateScriptCode([NotNull] string userCode, [NotNull] string[] additionalNamespaces)
    {
        // Matched imports are removed from the body because they are re-emitted through the
        // namespace list in the template.
        userCode = NamespaceImportRegex.Replace(userCode, string.Empty);
        // The user code is substituted last, so tokens it happens to contain are not rewritten by
        // the earlier Replace calls.
        var result = StringResolver.GetString(6037).Replace(StringResolver.GetString(4374), StringResolver.GetString(4389)).Replace(StringResolver.GetString(4384), StringResolver.GetString(4409)).Replace(StringResolver.GetString(4552), string.Join(Environment.NewLine, additionalNamespaces.Select(x => StringResolver.GetString(7381) + x + StringResolver.GetString(7378)))).Replace(StringResolver.GetString(4547), userCode);
        return result;
    }

    private static string GenerateFunctionCode<T>([NotNull] string userCode, [NotNull] string[] additionalNamespaces)
    {
        userCode = NamespaceImportRegex.Replace(userCode, string.Empty);
        // Uses the short type Name, without its namespace, unlike the two-parameter version, which
        // uses FullName.
        var result = StringResolver.GetString(4566).Replace(StringResolver.GetString(4947), StringResolver.GetString(4966) + typeof(T).Name + StringResolver.GetString(4988)).Replace(StringResolver.GetString(4990), StringResolver.GetString(4983) + typeof(T).Name + StringResolver.GetString(4988)).Replace(StringResolver.GetString(4867), string.Join(Environment.NewLine, additionalNamespaces.Select(x => StringResolver.GetString(7404) + x + StringResolver.GetString(7397)))).Replace(StringResolver.GetString(4890), userCode);
        return result;
    }

    private static string GenerateFunctionCode<T, TResult>([NotNull] string userCode, [NotNull] string[] additionalNamespaces)
    {
        userCode = NamespaceImportRegex.Replace(userCode, string.Empty);
        // FullName can be null for some types, such as open generic parameters, and then an empty
        // string is inserted.
        var result = StringResolver.GetString(4905).Replace(StringResolver.GetString(4791), StringResolver.GetString(7498) + typeof(TResult).FullName + StringResolver.GetString(7488)).Replace(StringResolver.GetString(7490), typeof(T).FullName ?? "").Replace(StringResolver.GetString(7510), $"{StringResolver.GetString(7535)}{StringResolver.GetString(7544)}{typeof(T).FullName}{StringResolver.GetString(7546)}{typeof(TResult).FullName}{StringResolver.GetString(7488)}").Replace(StringResolver.GetString(7543), string.Join(Environment.NewLine, additionalNamespaces.Select(x => StringResolver.GetString(7399) + x + StringResolver.GetString(7420)))).Replace(StringResolver.GetString(7438), userCode);
        return result;
    }

    [UsedImplicitly]
    private static ISet<string> GetAssemblyNamespaces([NotNull] Assembly assembly)
    {
        try
        {
            // Collects the distinct Namespace values of all types. Types in the global namespace
            // add a null entry.
            return assembly.GetTypes().Select(x => new AssemblyTypeKey<Type, string>(x, x.Namespace)).Select(x => x.typeNamespace).ToHashSet();
        }
        catch (Exception e)
        {
            Log.Warn($"{StringResolver.GetString(7453)}{assembly}", e);
            // When type loading fails the assembly is treated as defining no namespaces, and this
            // result is cached permanently.
            return new HashSet<string>();
        }
    }

    private static IReadOnlyList<Assembly> FindAssembliesByNamespace(string targetNamespace)
    {
        // Scans every assembly currently loaded in the AppDomain, filling NamespacesByAssembly
        // lazily, and keeps those whose namespace set contains the target exactly.
        return AppDomain.CurrentDomain.GetAssemblies().Select(x => new AssemblyNamespacePair<Assembly, ISet<string>>(x, NamespacesByAssembly.GetOrAdd(x, ScriptCompilerService.GetAssemblyNamespaces))).Where(x => x.namespaces.Contains(targetNamespace)).Select(x => x.assembly).ToArray();
    }

    /// <summary>
    /// An immutable carrier between the Prepare and Compile stages. UserCode keeps the snippet as
    /// submitted, and ScriptCode holds the final compilable source.
    /// </summary>
    private sealed record ScriptCompilationRequest : IPreparedScript
    {
        public string UserCode { get; init; }

        public string ScriptCode { get; init; }

        public IUnityContainer Container { get; init; }

        public IAuraContext AuraContext { get; init; }

        public ISharedContext SharedContext { get; init; }
    }
}
