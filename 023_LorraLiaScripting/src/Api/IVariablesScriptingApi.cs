/*
 * Adds to IVariablesAccessor a typed lookup of a variable on another item, found by path or given
 * as an IHasVariables source.
 */
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Api
{
    public interface IVariablesScriptingApi : 
        IScriptingApi,
        IVariablesAccessor
    {
        ScriptVariable<T> Get<T>(string itemPath, string variableName);
        ScriptVariable<T> Get<T>(IHasVariables source, string variableName);
    }
}
