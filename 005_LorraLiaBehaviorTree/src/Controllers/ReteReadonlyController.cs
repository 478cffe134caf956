/*
 * Disposable holder for an optional BlazorReteEditor that also offers IAsyncDisposable.
 */
using System;
using System.Threading.Tasks;
using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Controllers;

public sealed class ReteReadonlyController : DisposableReactiveObject, IAsyncDisposable
{
    public BlazorReteEditor? Editor { get; set; }

    /// <summary>
    /// Runs the synchronous Dispose inline and returns an already completed task, so awaiting it
    /// never yields.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }
}
