/*
 * Helpers that turn compiler output into script types. LoadAssemblyOrDefault loads compiled bytes
 * into a given context, PrepareAssembly wraps that in a collectible context unloaded through the
 * subscription's disposable, and ResolveAssemblyType picks an entry type by base type.
 * ResolveCompiledType chains these over a compiler's Compile stream into one shared stream of
 * types.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Loader;
using LorraLia.Repl;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Helpers;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding;

public static class CsharpScriptingUtils
{
    public static Assembly LoadAssemblyOrDefault(CompileToAssemblyResult compilationResult,
        AssemblyLoadContext context, IFluentLog log)
    {
        // A failed or empty compilation yields null instead of throwing, so callers must check for
        // it.
        if (!compilationResult.Success || compilationResult.CompiledAssembly.IsEmpty())
        {
            log.Warn($"[ExecuteScript] Compilation failed, script cannot continue");
            return null;
        }

        Assembly scriptAssembly;
        using (var memoryStream = new MemoryStream(compilationResult.CompiledAssembly.ToArray()))
        {
            try
            {
                scriptAssembly = context.LoadFromStream(memoryStream);
            }
            catch (Exception e)
            {
                log.Warn($"[ExecuteScript] Failed to load script assembly {compilationResult.ScriptName}, " +
                         $"code:\n{compilationResult.SourceCode.EscapeNullAsString()}", e);
                // Load failures are logged along with the script's source and then rethrown
                // unchanged.
                throw;
            }
        }

        return scriptAssembly;
    }

    public static IObservable<Assembly> PrepareAssembly(CompileToAssemblyResult compilationResult, IFluentLog log)
    {
        // The second argument makes the context collectible, so its assemblies can be unloaded;
        // the context is named after the script.
        var context = new AssemblyLoadContext(compilationResult.ScriptName, true);
        var scriptAssembly = LoadAssemblyOrDefault(compilationResult, context, log);

        var disposable = new SerialDisposable {Disposable = Disposable.Create(() => { context.Unload(); })};
        context.Unloading += delegate { disposable.Dispose(); };

        // Every subscriber receives the same assembly (null when loading returned null), then
        // completion. Each subscription's disposable is the one shared holder, which calls Unload.
        return Observable.Create<Assembly>(observer =>
        {
            observer.OnNext(scriptAssembly);
            observer.OnCompleted();
            return disposable;
        });
    }

    public static Type ResolveAssemblyType(Assembly assembly, Type baseType, IFluentLog log)
    {
        // Picks the first exported non-abstract type assignable to baseType, in ExportedTypes
        // order. If none matches, it returns null after a warning that lists every exported type
        // with its base.
        var scriptType = assembly.ExportedTypes
            .FirstOrDefault(x => !x.IsAbstract && baseType.IsAssignableFrom(x));
        if (scriptType == null)
            log.Warn($"[ExecuteScript] Could not find entry point with base " +
                     $"{baseType.FullName}: {assembly.ExportedTypes.Select(x => new FunctionArgument(x.Name, x.BaseType?.Name)).DumpToTextRaw()}");

        return scriptType;
    }

    public static Type ResolveAssemblyType(Assembly assembly, Type baseType, Type defaultValue, IFluentLog log)
    {
        // Unlike the overload above, abstract types are not excluded, and a missing match falls
        // back to defaultValue instead of null.
        var scriptType = assembly.ExportedTypes.FirstOrDefault(x => baseType.IsAssignableFrom(x));
        if (scriptType == null)
        {
            log.Warn($"[ExecuteScript] Could not find entry point with base " +
                     $"{baseType.FullName}: {assembly.ExportedTypes.Select(x => new FunctionArgument(x.Name, x.BaseType?.Name)).DumpToTextRaw()}, " +
                     $"assuming default entrypoint " +
                     $"({defaultValue.FullName})");
            scriptType = defaultValue;
        }

        return scriptType;
    }

    public static IObservable<Type> ResolveCompiledType(Type baseType, 
        IContinuousCompiler compiler,
        ICanSetErrors errorsProvider,
        IFluentLog log)
    {
        var result = compiler.Compile
            .Select(x =>
            {
                // For a successful compilation, the assembly is loaded and baseType is resolved. A
                // success with no matching type still emits null, because the filter below checks
                // only Success.
                if (x.scriptResult.Success)
                {
                    // Wait blocks until PrepareAssembly's single emission completes and returns
                    // that assembly.
                    var assembly = PrepareAssembly(x.scriptResult, log).Wait(); 
                    var scriptType = ResolveAssemblyType(assembly, baseType, log);
                    return (x.scriptResult, scriptType);
                }
                    
                
                log.Info($"Script compilation resulted in errors: {x.scriptResult.CompilerOutput.ToStringMultiline()}");
                var exceptions = x.scriptResult.ReportDiagnostic(x.scriptResult.SourceCode).Exceptions;
                // Errors are pushed to the provider so the UI shows them. The failed compilation
                // is skipped and the shared stream stays alive for later compilations.
                errorsProvider.SetError(exceptions);
                return (x.scriptResult, scriptType: (Type)null);
            })
            .Where(x => x.scriptResult.Success)
            .Select(x => x.scriptType)
            .Publish()
            .RefCount();
        return result;
    }
}
