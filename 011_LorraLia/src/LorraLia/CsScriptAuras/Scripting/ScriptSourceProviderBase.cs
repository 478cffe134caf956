namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// Joins a script and the scripts it references into the source text that gets compiled.
/// </summary>
internal abstract class ScriptSourceProviderBase
{
    public abstract string BuildSources(IUserScript script);
}
