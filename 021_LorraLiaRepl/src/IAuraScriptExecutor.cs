namespace LorraLia.Repl;

/// <summary>
/// Runs a prepared script; globals are handed to the script as its host object.
/// </summary>
public interface IAuraScriptExecutor<T>
{
    Task<AuraScriptState<T>> RunAsync(object globals, CancellationToken cancellationToken);
}
