/*
 * Describes script references, carries C# compilation results, and lets a workspace's current
 * solution be replaced while both states are returned. ReferenceDescriptor names a reference after
 * its assembly file, or after its namespace when it has no file path, and compares only on that
 * name. CompileToCSharpResult holds code made from a Razor project item and its diagnostics.
 * CompileToAssemblyResult holds a Roslyn compilation, its assembly bytes and a revision number.
 * The visitor base finishes both setup hooks at once, so subclasses override only the hooks they
 * need.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Reactive.Disposables;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Razor.Language;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Microsoft.Extensions.FileProviders;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Observable = System.Reactive.Linq.Observable;
using System;
using Microsoft.Extensions.Primitives;

namespace LorraLia.Repl
{
    public readonly partial struct ReferenceDescriptor : IEquatable<ReferenceDescriptor>
    {
        private readonly string ns;
        private readonly string id;
        private readonly Assembly asm;

        /// <summary>
        /// The file name drops the directory and the last extension, so a location of
        /// "/lib/Foo.Bar.dll" gives "Foo.Bar"; without a path, the namespace is used.
        /// </summary>
        public string Id => id != null ? Path.GetFileNameWithoutExtension(id) : Namespace;

        public string Namespace => ns;

        public Assembly Assembly => asm;

        public static ReferenceDescriptor FromType(Type type)
        {
            return new ReferenceDescriptor(type.Namespace, type.Assembly.Location, type.Assembly);
        }

        /// <summary>
        /// Only Id is compared, so two descriptors with the same assembly file name are equal even
        /// when their namespaces or Assembly objects differ.
        /// </summary>
        public bool Equals(ReferenceDescriptor other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals, where two null Ids compare equal.
            return Id?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            // Falls back to the bracketed Id, such as "[Foo.Bar]", when ReferenceString is null.
            return ReferenceString ?? $"[{Id}]";
        }

        public static bool operator !=(ReferenceDescriptor left, ReferenceDescriptor right)
        {
            return !left.Equals(right);
        }

        public static bool operator ==(ReferenceDescriptor left, ReferenceDescriptor right)
        {
            return left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is ReferenceDescriptor other && Equals(other);
        }
    }

    public sealed record CompileToCSharpResult
    {
        public RazorProjectItem ProjectItem { get; set; }
        
        public string Code { get; set; }
        
        public string FilePath { get; set; }

        public IEnumerable<CompilationDiagnostic> Diagnostics { get; set; }
    }
    
    public sealed record CompileToAssemblyResult
    {
        public Compilation Compilation { get; init; }
        
        public IReadOnlyList<CompilationDiagnostic> Diagnostics { get; init; }

        public byte[] AssemblyBytes { get; init; }
        
        public long Revision { get; init; }
    }
    
    [Obsolete("Legacy scripting system, replaced with ReplScript")]
    public abstract partial class LegacyCsharpDynamicMethod<TDelegate> : DisposableReactiveObjectWithLogger where TDelegate : MulticastDelegate
    {
        protected const string DynamicClassName = "Executor";

        protected const string DynamicClassMethodName = "Execute";

        public string SourceCode { get; set; }

        public bool IsLive { get; set; }

        public IReplProject Project { get; }

        public string ExecutorSourceCode => executorSourceCode;

        public TDelegate Delegate => dynamicDelegate;

        protected string GetFriendlyName(Type type)
        {
            var fullName = type.GetFriendlyName();
            // Deletes each run that starts with the pattern's first character and ends at the next
            // '>', and only then replaces the characters NonAlphaNumeric matches with underscores.
            fullName = Regex.Replace(fullName, "Ì[^>]*>", "");
            return NonAlphaNumeric.Replace(fullName, "_");
        }

        protected abstract string PrepareExecutorMethod();

        protected abstract TDelegate PrepareInvocationDelegate(MethodInfo compiledMethod);
    }
    
    public partial class ReactiveWorkspace : Workspace
    {
        public static ReactiveWorkspace DefaultWorkspace { get; } = new();

        public string WorkspaceName => Path.GetFileName(CurrentSolution.FilePath);

        public CompositeDisposable Anchors => anchors;
        
        /// <summary>
        /// Every change kind is accepted, so Workspace.TryApplyChanges does not reject any kind of
        /// change.
        /// </summary>
        public override bool CanApplyChange(ApplyChangesKind feature)
        {
            return true;
        }

        public override bool CanOpenDocuments => true;
        
        public void AddProject(ProjectInfo projectInfo)
        {
            OnProjectAdded(projectInfo);
        }
        
        public (Solution OldSolution, Solution NewSolution) SetCurrentSolutionEx(Solution solution)
        {
            // The old solution must be read before the swap, because CurrentSolution already
            // returns the new one once TrySetCurrentSolution succeeds.
            var oldSolution = CurrentSolution;
            if (!TrySetCurrentSolution(solution))
            {
                throw new InvalidOperationException("Failed to set current solution");
            }

            // The change is raised only after a successful swap; a failed swap throws before any
            // notification.
            OnCurrentSolutionChanged(solution);
            return (oldSolution, solution);
        }
    }
}

namespace LorraLia.Repl.Visitors
{
    public abstract class AuraScriptRuntimeVisitorBase : DisposableReactiveObject, IAuraScriptRuntimeVisitor
    {
        public ScriptVisitorPriority Priority { get; protected init; }
        
        /// <summary>
        /// Does nothing and completes at once; subclasses override it when they need to prepare the
        /// load context.
        /// </summary>
        public virtual Task OneTimeSetupAssemblyLoadContext(Scaffolding.IScriptingAssemblyLoadContext scriptingAssemblyLoadContext)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gives every script the shared default tracker unless a subclass supplies its own.
        /// </summary>
        public virtual Task<IAuraScriptExecutionTracker> OneTimeSetupScript(object scriptObject, object globals)
        {
            return Task.FromResult(IAuraScriptExecutionTracker.Default);
        }
    }
}
