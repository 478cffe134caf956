namespace LorraLia.Repl.Visitors;

/// <summary>
/// OnEnter and OnExit are meant to be called in pairs around each execution.
/// </summary>
public interface IAuraScriptExecutionTracker : IDisposable
{
    void OnEnter();

    void OnExit();
}
