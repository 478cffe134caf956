/*
 * Defines a running session: its id, tick count, and disposable groups tied to the session or to
 * one tick.
 */
using System.Reactive.Disposables;

namespace LorraLia.BehaviorTree;

public interface IBehaviorTreeSession
{
    long SessionId { get; }
        
    long TicksCount { get; }
    /// <summary>
    /// Holds disposables that belong to the whole session.
    /// </summary>
    CompositeDisposable SessionAnchors { get; }
    /// <summary>
    /// Holds disposables that belong to a single tick.
    /// </summary>
    CompositeDisposable TickAnchors { get; }
}
