/*
 * Compiles a user-edited C# snippet into a typed delegate inside its own collectible load context.
 * Setting SourceCode makes the static bindings regenerate ExecutorSourceCode, a static Executor
 * class around the method text from the subclass. They then write it into the project as
 * Executor.cs and replace the delegate supplier, and IsLive decides whether compilation happens at
 * once or on the first read of Delegate. Subclasses only supply the method text and the wrapper
 * around the compiled MethodInfo, and disposal unloads the context and makes Delegate throw.
 */
using System.CodeDom;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;
using LorraLia.Web.Repl.Scaffolding;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;
using shortid;
using shortid.Configuration;

namespace LorraLia.Web.Repl;

public abstract class CsharpDynamicMethod<TDelegate> : DisposableReactiveObjectWithLogger
    where TDelegate : MulticastDelegate
{
    private static readonly Binder<CsharpDynamicMethod<TDelegate>> Binder = new();
    private readonly DynamicAssemblyLoadContext context;

    protected const string DynamicClassName = "Executor";
    protected const string DynamicClassMethodName = "Execute";
    /// <summary>
    /// Unique tag reused as log suffix, load-context name and project name, so the logs and
    /// contexts of separate expressions can be told apart.
    /// </summary>
    private readonly string id = "Expression#" + ShortId.Generate(new GenerationOptions()
    {
        Length = 16,
        UseNumbers = true,
        UseSpecialCharacters = false
    });
    private readonly ReplProject project;
    private Lazy<TDelegate> delegateSupplier;
    private Exception lastCompilationException;

    static CsharpDynamicMethod()
    {
        // Bindings are declared once per closed generic type and attached per instance; this one
        // recomputes ExecutorSourceCode whenever SourceCode changes.
        Binder.Bind(x => x.PrepareExecutorClass())
            .WithDependency(x => x.SourceCode)
            .To(x => x.ExecutorSourceCode);

        Binder.Bind(x => x.ExecutorSourceCode)
            .WithDependency(x => x.IsLive)
            .To((x, sourceCode) =>
            {
                // Null class text, produced for empty SourceCode, is stored as an empty file.
                x.project.AddOrUpdate("Executor.cs", sourceCode ?? string.Empty);

                if (x.IsLive)
                {
                    // In live mode compilation runs now, and a failure is captured in a Lazy that
                    // rethrows it on each read of Delegate, so this binding itself does not throw.
                    try
                    {
                        var newDelegate = x.CompileDelegate();
                        x.delegateSupplier = new Lazy<TDelegate>(() => newDelegate);
                    }
                    catch (Exception e)
                    {
                        x.delegateSupplier = new Lazy<TDelegate>(() => throw e);
                    }
                }
                else
                {
                    // Otherwise compilation waits for the first read of Delegate; a Lazy built
                    // from a factory caches a thrown exception, so a failed compile keeps failing
                    // until SourceCode or IsLive changes.
                    x.delegateSupplier = new Lazy<TDelegate>(x.CompileDelegate);
                }

                // Listeners are told Delegate changed even when the new supplier has not compiled
                // yet.
                x.RaisePropertyChanged(nameof(x.Delegate));
            });
    }

    private string sourceCode;
    private bool isLive;
    private string executorSourceCode;
    
    public CsharpDynamicMethod()
    {
        Log.AddSuffix(id);
        Log.AddSuffix(() => "Expression: " + SourceCode);
        context = new DynamicAssemblyLoadContext(id);
        context.Unloading += ContextOnUnloading;
        project = new ReplProject()
            .AddTo(Anchors);
        project.ReferenceFromCode = false;
        project.Name = id;

        Disposable.Create(() =>
            {
                Log.Debug($"Unloading context: {context}");
                context.Unload();
                // Replacing the supplier makes later reads of Delegate throw instead of returning
                // a delegate from the unloaded context.
                delegateSupplier = new Lazy<TDelegate>(() => throw new ObjectDisposedException("Dynamic method is already disposed"));
            })
            .AddTo(Anchors);

        Binder.Attach(this).AddTo(Anchors);
    }

    protected abstract string PrepareExecutorMethod();

    protected abstract TDelegate PrepareInvocationDelegate(MethodInfo compiledMethod);

    public string SourceCode
    {
        get => sourceCode;
        set
        {
            if (string.Equals(sourceCode, value, StringComparison.Ordinal))
            {
                return;
            }
            sourceCode = value;
            RaisePropertyChanged();
        }
    }

    public bool IsLive
    {
        get => isLive;
        set
        {
            if (isLive == value)
            {
                return;
            }
            isLive = value;
            RaisePropertyChanged();
        }
    }

    public IReplProject Project => project;

    public string ExecutorSourceCode
    {
        get => executorSourceCode;
        private set
        {
            if (string.Equals(executorSourceCode, value, StringComparison.Ordinal))
            {
                return;
            }
            executorSourceCode = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Reading this may run the compiler or rethrow a stored compile error.
    /// </summary>
    public TDelegate Delegate => delegateSupplier.Value;

    private TDelegate CompileDelegate()
    {
        EnsureNotDisposed();

        if (string.IsNullOrEmpty(SourceCode))
        {
            // Empty or null source yields a null delegate instead of a compile.
            return default;
        }

        Assembly compiledAssembly;
        try
        {
            // Compilation runs on the thread pool and is waited for synchronously; Result wraps
            // failures in AggregateException, which is logged with the generated source and
            // rethrown.
            compiledAssembly = Task.Run(() => project.CompileAssembly(context)).Result;
        }
        catch (Exception e)
        {
            Log.Error("Failed to compile dynamic code: " + ExecutorSourceCode, e);
            throw;
        }

        // The generated class has no namespace, so the bare name Executor finds it.
        var type = compiledAssembly.GetType(DynamicClassName);
        if (type == null)
        {
            throw new InvalidOperationException(
                $"Failed to get dynamic class {DynamicClassName} from assembly: {compiledAssembly}, types: {compiledAssembly.GetTypes().Select(x => x.FullName).DumpToString()}");
        }

        
        var method = type.GetMethod(DynamicClassMethodName);
        if (method == null)
        {
            throw new InvalidOperationException(
                $"Failed to get method {DynamicClassMethodName} from class {DynamicClassName}: {compiledAssembly}, methods: {type.GetMethods().Select(x => x.Name).DumpToString()}");
        }
        
        Log.Debug($"Successfully compiled the code into method {method}");

        return PrepareInvocationDelegate(method);
    }

    protected string GetFriendlyName(Type type)
    {
        // CSharpCodeProvider renders a Type in C# syntax, for example System.Int32 as int, so it
        // can be pasted into generated source.
        using var compiler = new Microsoft.CSharp.CSharpCodeProvider();
        var typeReferenceExpression = new CodeTypeReference(type);
        return compiler.GetTypeOutput(typeReferenceExpression);
    }

    private string PrepareExecutorClass()
    {
        if (string.IsNullOrEmpty(SourceCode))
        {
            return null;
        }
        
        return $@"public static class {DynamicClassName}
{{
    {PrepareExecutorMethod()}
}}";
    }

    private void ContextOnUnloading(AssemblyLoadContext obj)
    {
        Log.Debug($"Context is being unloaded: {obj}");
    }

    private sealed class DynamicAssemblyLoadContext: AssemblyLoadContext
    {
        /// <summary>
        /// Passing true makes the context collectible, which lets Unload release the compiled
        /// assemblies.
        /// </summary>
        public DynamicAssemblyLoadContext(string id) : base(true)
        {
            Id = id;
        }

        public string Id { get; }

        public override string ToString()
        {
            return base.ToString() + " [Context." + Id + "]";
        }
    }
}
