/*
 * Describes a pausable compiler bound to one REPL project that reports property changes and
 * exposes its state, busy flag, last result, diagnostics and a stream of results paired with their
 * loaded assemblies; live compilation can be switched on or off, and Recompile requests a new
 * pass.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Repl;
using LorraLia.Scripting.Scaffolding;
using TordaLor.Common;

namespace LorraLia.Scripting.Services;

public interface IContinuousCompiler : IPauseController, INotifyPropertyChanged
{
    IReplProject Project { get; }
    
    bool IsBusy { get; }

    ScriptState State { get; }
    
    CompileToAssemblyResult CompilationResult { get; }

    /// <summary>
    /// Each compilation result, with the assembly loaded from it.
    /// </summary>
    IObservable<(CompileToAssemblyResult scriptResult, System.Reflection.Assembly assembly)> Compile { get; }
    
    IObservableList<CompilationDiagnostic> Diagnostics { get; }

    bool LiveCompilationIsEnabled { get; set; }

    Task Recompile();
}
