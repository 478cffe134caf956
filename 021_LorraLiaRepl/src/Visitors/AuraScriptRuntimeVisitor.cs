/*
 * Abstract base for script runtime visitors that derives from DisposableReactiveObject, implements
 * IAuraScriptRuntimeVisitor and carries a priority fixed at construction.
 */
using System.Collections.Immutable;
using System.Reactive.Threading.Tasks;
using System.Runtime.Loader;
using DynamicData;
using LorraLia.Repl.Assemblies;
using LorraLia.Shared.Metadata;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Extensions.DependencyInjection;
using NuGet.Frameworks;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;
using Unity.Exceptions;

namespace LorraLia.Repl.Visitors;

public abstract class AuraScriptRuntimeVisitor : DisposableReactiveObject, IAuraScriptRuntimeVisitor
{
    /// <summary>
    /// Init-only and protected, so only derived classes can set it, and only while the object is
    /// being initialized.
    /// </summary>
    public ScriptVisitorPriority Priority { get; protected init; }
}
