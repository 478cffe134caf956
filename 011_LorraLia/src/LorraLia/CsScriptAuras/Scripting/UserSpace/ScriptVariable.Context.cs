using DynamicData;
using LorraLia.Shared.Model;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

public partial struct ScriptVariable<T>
{
    public ScriptVariable(IHasVariables auraContext, string variableName)
    {
        this.auraContext = auraContext;
        this.variableName = variableName;
    }
}

internal static class AuraVariablesExtensions
{
    /// <summary>
    /// Removes the variable; returns false (and an empty variable) when there is none by that name.
    /// </summary>
    public static bool TryRemove(this IHierarchicalSourceCache<AuraVariable, string> variables, string variableName, out AuraVariable removed)
    {
        var variable = variables.Lookup(variableName);
        removed = variable.HasValue ? variable.Value : AuraVariable.Empty;
        if (!variable.HasValue)
        {
            return false;
        }

        variables.RemoveKey(variableName);
        return true;
    }
}
