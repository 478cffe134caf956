/*
 * Exposes the argument strings the script was launched with.
 */
namespace LorraLia.Scripting.Api
{
    public interface IScriptRuntimeArguments
    {
        string[] ScriptArgs { get; }
    }
}
