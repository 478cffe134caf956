/*
 * Abstract base for a C# script tied to an executor type, exposing its source, compilation state
 * and log, script references and linked auras. Subclasses supply two asynchronous preparation
 * steps, one for the context and one for the executor, and each step writes to a compilation log.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ScriptState = LorraLia.Scripting.Scaffolding.ScriptState;

namespace LorraLia.Scripting.Editor.Scaffolding;

/// <summary>
/// Every use of this type raises a compiler warning with this message.
/// </summary>
[Obsolete("Legacy scripting system")]
public abstract class CsharpScript<TExecutor> : DisposableReactiveObject, ICsharpScript where TExecutor : IScriptExecutor
{
    protected abstract Task<IScriptContext> PrepareContext(IFluentLog compilationLog);

    /// <summary>
    /// This step takes a prepared context, so a context must exist before an executor can be built.
    /// </summary>
    protected abstract Task<TExecutor> PrepareExecutor(
        IScriptContext scriptContext,
        IFluentLog compilationLog);

    /// <summary>
    /// Because the setter is private, subclasses can read this property but cannot assign it.
    /// </summary>
    public TExecutor ScriptExecutor { get; private set; }

    public IScriptContext ScriptContext { get; private set; }

    public ScriptState CompilationState { get; }

    public ReadOnlyObservableCollection<IAura> LinkedAuras { get; set; }
    
    /// <summary>
    /// This attribute marks the property as not intended for data binding.
    /// </summary>
    [Bindable(false)]
    public IEyeContext Context { get; set; }

    public ScriptState State { get; }

    public ReadOnlyObservableCollection<string> CompilationLog { get; }

    public string SourceCode { get; set; }

    public string FullScriptCode { get; }

    public string ScriptName { get; }

    public ReadOnlyObservableCollection<ICsharpScript> ScriptReferences { get; }
}
