/*
 * Turns user-written C# text into compiled script objects in two stages that must run in order.
 * First, a Create method checks the text's length, merges its using directives with a predefined
 * namespace list, wraps it in a generated template and returns a record that carries the source
 * plus the container and contexts. Second, a Load method compiles that record with a cloned
 * CS-Script Roslyn evaluator and hands the contexts to the resulting executor. Assemblies are
 * referenced by matching the namespaces the script uses against the loaded assemblies, using two
 * static caches shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using CSScriptLib;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Services;

internal sealed class ScriptLoader : ScriptLoaderBase
{
    private static readonly IFluentLog Log = typeof(ScriptLoader).PrepareLogger();
    /// <summary>
    /// Limit is 131072 characters; a longer input throws before any template or compilation work
    /// starts.
    /// </summary>
    private static readonly int MaxUserCodeLength = 128 * 1024;
    /// <summary>
    /// Matches a whole line holding a plain using directive and captures the namespace, e.g. "using
    /// System.Linq;" yields "System.Linq". Each dotted segment needs at least two characters, so
    /// "using A.B;" and "using static X;" stay in the user code. The trailing \r? lets lines ending
    /// in CRLF match.
    /// </summary>
    private static readonly Regex UsingRegex = new(@"^\s*using (?<NamespacePath>(?:global::|)(?:[a-z_]+[a-z0-9_]+)(?:\.[a-z_]+[a-z0-9_]+)*);\r?$",
        RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);

    private readonly IUnityContainer container;
    private readonly ISharedContext sharedContext;

    /// <summary>
    /// Caches, per namespace and case-insensitively, the assemblies found for it. Assemblies loaded
    /// after a namespace's first lookup are not added to that namespace's entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IReadOnlyList<Assembly>> FoundReferences =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Caches each assembly's type namespaces so the reflection scan runs once per assembly.
    /// </summary>
    private static readonly ConcurrentDictionary<Assembly, ISet<string>> AssemblyNamespaces = new();
    

    public ScriptLoader(
        ISharedContext sharedContext,
        IUnityContainer container)
    {
        this.sharedContext = sharedContext;
        this.container = container;
    }

    public Task<CompiledScript> LoadScript(
        CompiledAssembly userCode,
        IFluentLog log)
    {
        return CreateScript<CompiledScript>(userCode, log);
    }

    public Task<IScriptFunction<TResult>> LoadFunction<TResult>(
        CompiledAssembly userCode,
        IFluentLog log)
    {
        return CreateScript<IScriptFunction<TResult>>(userCode, log);
    }

    public Task<IScriptFunction<TFunctionArg, TResult>> LoadFunction<TFunctionArg, TResult>(
        CompiledAssembly userCode,
        IFluentLog log)
    {
        return CreateScript<IScriptFunction<TFunctionArg, TResult>>(userCode, log);
    }

    /// <summary>
    /// The source comes back as a record, so `with` copies it and attaches the contexts that the
    /// load step later passes to the executor.
    /// </summary>
    public async Task<CompiledAssembly> CreateScript(
        string userCode,
        IAuraContext auraContext,
        IFluentLog log)
    {
        var source = await CreateScript(userCode, MaxUserCodeLength, GenerateScript, log);
        return source with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    public async Task<CompiledAssembly> CreateFunction<TResult>(
        string userCode,
        IAuraContext auraContext,
        IFluentLog log)
    {
        var source = await CreateScript(userCode, MaxUserCodeLength, GenerateFunction<TResult>, log);
        return source with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    public async Task<CompiledAssembly> CreateFunction<TFunctionArg, TResult>(
        string userCode,
        IAuraContext auraContext,
        IFluentLog log)
    {
        var source = await CreateScript(userCode, MaxUserCodeLength, GenerateFunction<TFunctionArg, TResult>, log);
        return source with
        {
            Container = container,
            AuraContext = auraContext,
            SharedContext = sharedContext
        };
    }

    /// <summary>
    /// Produces the predefined namespaces followed by those the user wrote, without empty and
    /// duplicate entries. A user "using System;" adds nothing when the predefined list already
    /// holds "System", since Distinct compares case-sensitively.
    /// </summary>
    private static string[] GetGeneratedUsings(string rawCode)
    {
        var predefinedUsings = ScriptNamespacesHelper.GetNamespaces();
        var result = predefinedUsings
            .ToList();
        foreach (Match usingMatch in UsingRegex.Matches(rawCode))
        {
            result.Add(usingMatch.Groups["NamespacePath"].Value);
        }
        
        return result
            .Where(x => !string.IsNullOrEmpty(x))
            .Distinct()
            .ToArray();
    }

    private static string GenerateScript(string rawCode, string[] namespaces)
    {
        // User using lines are removed because GetGeneratedUsings already moved their namespaces
        // into the generated using region at the top.
        rawCode = UsingRegex.Replace(rawCode, string.Empty);
        
        //language=csharp
        var result =  @"#region GENERATED USING STATEMENTS
[USINGS]
#endregion
//[SCRIPT]
#region USER CODE
[USERCODE]
#endregion
".Replace("[SCRIPT]", StringResourceTable.GetString(10320))
            .Replace(StringResourceTable.GetString(10333), StringResourceTable.GetString(10308))
            .Replace("[USINGS]", string.Join(Environment.NewLine, namespaces.Select(x => StringResourceTable.GetString(9504) + x + StringResourceTable.GetString(9515))))
            .Replace("[USERCODE]", rawCode);
        return result;
    }
    

    /// <summary>
    /// Inserts the unqualified type Name, whereas the two-argument variant below inserts FullName.
    /// </summary>
    private static string GenerateFunction<T>(string rawCode, string[] namespaces)
    {
        rawCode = UsingRegex.Replace(rawCode, string.Empty);
        
        //language=csharp
        var result = @"#region GENERATED USING STATEMENTS
[USINGS]
#endregion
//[SCRIPT]
[USERFUNCTION]
".Replace("[SCRIPT]", StringResourceTable.GetString(10911) + typeof(T).Name + StringResourceTable.GetString(10905))
     .Replace("[USERFUNCTION]", StringResourceTable.GetString(10894) + typeof(T).Name + StringResourceTable.GetString(10905))
     .Replace("[USINGS]", string.Join(Environment.NewLine, namespaces.Select(x => StringResourceTable.GetString(9513) + x + StringResourceTable.GetString(9488))))
     .Replace("[USERCODE]", rawCode);
        return result;
    }


    private static string GenerateFunction<T, TResult>(string rawCode, string[] namespaces)
    {
        rawCode = UsingRegex.Replace(rawCode, string.Empty);
         
        //language=csharp
        var result = @"#region GENERATED USING STATEMENTS
[USINGS]
#endregion
//[SCRIPT]
[USERFUNCTION]
".Replace("[SCRIPT]", StringResourceTable.GetString(9395) + typeof(TResult).FullName + StringResourceTable.GetString(9405))
            .Replace(StringResourceTable.GetString(9403), $"{typeof(T).FullName}")
            .Replace("[USERFUNCTION]", $"{StringResourceTable.GetString(9366)}{StringResourceTable.GetString(9349)}{typeof(T).FullName}{StringResourceTable.GetString(9347)}{typeof(TResult).FullName}{StringResourceTable.GetString(9405)}")
            .Replace("[USINGS]", string.Join(Environment.NewLine, namespaces.Select(x => StringResourceTable.GetString(9502) + x + StringResourceTable.GetString(9497))))
            .Replace("[USERCODE]", rawCode);
        return result;
    }
    
    /// <summary>
    /// Compiles the generated source into an instance of TExecutor. Compilation failures are logged
    /// together with the full generated code and then rethrown unchanged.
    /// </summary>
    private static async Task<TExecutor> CreateScript<TExecutor>(
        CompiledAssembly scriptCode,
        IFluentLog log)
        where TExecutor : class, IScriptExecutor
    {
        try
        {
            using var timer = new BenchmarkTimer("Compile Script", log);
            log.Debug("Creating new CS script expression");
            // Works on a clone so the assemblies referenced below do not accumulate on the shared
            // global evaluator.
            var evaluator = CSScript.RoslynEvaluator.Clone(true);
            // Stops directives inside the script from pulling in assemblies, so only the
            // namespace-based references chosen here apply.
            evaluator.DisableReferencingFromCode = true;
            timer.Step("Clone Roslyn Evaluator");
            timer.Step("Referenced assemblies");

            var cSharpParser = new CSharpParser(scriptCode.ScriptCode);
                
            // RefNamespaces are the namespaces the generated source imports, which include every
            // merged using directive.
            var usedNamespaces =
                cSharpParser.RefNamespaces.ToHashSet(StringComparer.OrdinalIgnoreCase);
                
            usedNamespaces
                .Select(x => FoundReferences.GetOrAdd(x, ReferenceAssemblies))
                .SelectMany(x => x)
                .Distinct()
                .ToArray()
                .ForEach(assembly => evaluator.ReferenceAssembly(assembly));

            // Compilation runs on the thread pool so the awaiting caller is not blocked while
            // Roslyn works.
            var executorInstance = await Task.Run(() => evaluator.LoadCode<TExecutor>(scriptCode.ScriptCode));
            timer.Step("Compile Script");
            // The executor receives its container and contexts only after compilation, taken from
            // the record that the Create step built.
            executorInstance.SetArgs(new ScriptExecutorArgs(scriptCode.Container, scriptCode.SharedContext, scriptCode.AuraContext));
            timer.Step("Executor creation complete");
            log.Debug(() => $"Successfully initialized script object [{executorInstance}]");
            return executorInstance;
        }
        catch (Exception e)
        {
            log.Warn("Failed to initialize script expression, user code:" + scriptCode.ScriptCode, e);
            throw;
        }
    }

    /// <summary>
    /// Returns every loaded assembly that declares a type in exactly this namespace. For example,
    /// "System.Collections" does not match an assembly whose types live only in
    /// "System.Collections.Generic".
    /// </summary>
    private static IReadOnlyList<Assembly> ReferenceAssemblies(string @namespace)
    {
        var assemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Select(x => new
            {
                assembly = x,
                namespaces = AssemblyNamespaces.GetOrAdd(x, CollectNamespaces)
            })
            .Where(x => x.namespaces.Contains(@namespace))
            .Select(x => x.assembly)
            .ToArray();
        return assemblies;
    }
    
    /// <summary>
    /// When GetTypes throws, the assembly gets an empty set. Because that set is cached, the
    /// assembly is never referenced through namespace matching afterwards.
    /// </summary>
    private static ISet<string> CollectNamespaces(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes()
                .Select(x => new {x, typeNamespace = x.Namespace})
                .Select(x => x.typeNamespace)
                .ToHashSet();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to collect namespaces for assembly {assembly}", e);
            return new HashSet<string>();
        }
    }
    
    /// <summary>
    /// Runs validation and template generation. Empty or whitespace input and oversized input throw
    /// ArgumentException, which is logged as an error and rethrown like any other failure here.
    /// </summary>
    private static async Task<ScriptExpressionSource> CreateScript(string userCode, int maxUserCodeLength, Func<string, string[], string> codeGenerator, IFluentLog log)
    {
        try
        {
            using var timer = new BenchmarkTimer("Generate Script", log);
            log.Debug("Compiling user code");
            if (string.IsNullOrWhiteSpace(userCode))
            {
                throw new ArgumentException("UserCode cannot be empty");
            }

            if (userCode.Length > maxUserCodeLength)
            {
                throw new ArgumentException($"UserCode cannot be longer than {maxUserCodeLength} chars, actual length: {userCode.Length}");
            }
            
            var namespaces = GetGeneratedUsings(userCode);
            timer.Step("Prepared using directives from user code");
            var fullSourceCode = GenerateAndNormalizeCode(codeGenerator(userCode, namespaces));
            return new ScriptExpressionSource
            {
                UserCode = userCode,
               ScriptCode= fullSourceCode,
            };
        }
        catch (Exception ex)
        {
            log.Error($"Failed to generate source code", ex);
            throw;
        }
    }

    /// <summary>
    /// Prepends a static using of ScriptExecutorHelpers so its members can be called unqualified
    /// from the script. The names of any rewriters are joined after that line.
    /// </summary>
    private static string GenerateAndNormalizeCode(string rawCode, params CSharpSyntaxRewriter[] rewriters)
    {
        var result = $"using static global::{typeof(ScriptExecutorHelpers).FullName};{Environment.NewLine}" +
                     rewriters.Select(x => x.ToString()).JoinStrings(Environment.NewLine);
        
        SyntaxNode root = CSharpSyntaxTree
            .ParseText(rawCode).GetCompilationUnitRoot();
        
        foreach (var rewriter in rewriters)
        {
            // Each rewriter works on the previous rewriter's output, so their order in the array
            // matters.
            var newRoot  = rewriter.Visit(root);

            // Only Error-level diagnostics stop the chain; warnings pass through silently.
            var diagnostics = newRoot.GetDiagnostics()
                .Where(x => x.Severity >= DiagnosticSeverity.Error)
                .ToArray();
            
            if (diagnostics.Any())
            {
                Log.Warn($"Failed to rewrite script root '{rewriter}' source code with diagnostics:\n {diagnostics.DumpToTable()}\n OLD ROOT:{root.ToFullString()}\nNEW ROOT:{newRoot.ToFullString()}");
                throw new InvalidStateException($"Failed to rewrite script root '{rewriter}' source code with diagnostics:\n {diagnostics.Select(x => new { Message = x.GetMessage() }).DumpToTable()}");
            }
            root = newRoot;
        }

        // ToFullString keeps comments and whitespace, so the returned code keeps the user's
        // original layout. With no rewriters, the parsed text is returned unchanged after the
        // prefix.
        return result + root.ToFullString();
    }

    /// <summary>
    /// Keeps the raw user text next to the generated source. Failure logs in the load step print
    /// ScriptCode, the full generated source.
    /// </summary>
    private sealed record ScriptExpressionSource : CompiledAssembly
    {
        public string UserCode { get; init; }

        public string ScriptCode { get; init; }

        public IUnityContainer Container { get; init; }

        public IAuraContext AuraContext { get; init; }

        public ISharedContext SharedContext { get; init; }
    }
}
