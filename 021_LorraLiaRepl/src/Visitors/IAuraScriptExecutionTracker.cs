namespace LorraLia.Repl.Visitors;

/// <summary>
/// OnEnter and OnExit are meant to be called in pairs around each execution.
/// </summary>
public interface IAuraScriptExecutionTracker : IDisposable
{
    /// <summary>
    /// Tracker that does nothing, for visitors that do not track execution.
    /// </summary>
    public static IAuraScriptExecutionTracker Default { get; } = new NoopExecutionTracker();

    void OnEnter();

    void OnExit();
}

internal sealed class NoopExecutionTracker : IAuraScriptExecutionTracker
{
    public void OnEnter()
    {
    }

    public void OnExit()
    {
    }

    public void Dispose()
    {
    }
}
