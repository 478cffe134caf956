/*
 * Holds aura scripts in an observable cache keyed by project id, with add and remove operations.
 */
using System.Reactive;
using DynamicData;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;
using Unity;
using LorraLia.Repl;

namespace LorraLia.Scripting.Services;

public interface IAuraScriptRepository
{
    IObservableCache<IAuraScript, ProjectId> Scripts { get; }
    
    void Add(IAuraScript script);
    
    void Remove(IAuraScript script);
}
