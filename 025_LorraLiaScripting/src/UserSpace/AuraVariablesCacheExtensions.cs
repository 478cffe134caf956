using System;
using System.Globalization;
using DynamicData;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.UserSpace;

/// <summary>
/// Typed access to a host's variable store by variable name, as used by <see cref="ScriptVariable{T}"/>.
/// </summary>
internal static class AuraVariablesCacheExtensions
{
    /// <summary>
    /// The stored value as T, or default(T) when the variable is absent. A value of another type is
    /// converted, and one that cannot be converted throws.
    /// </summary>
    public static T GetValue<T>(this IHierarchicalSourceCache<AuraVariable, string> variables, string variableName)
    {
        return variables.TryGetValue(variableName, out T value) ? value : default;
    }

    public static bool TryGetValue<T>(this IHierarchicalSourceCache<AuraVariable, string> variables, string variableName, out T value)
    {
        var variable = variables.Lookup(variableName);
        if (!variable.HasValue)
        {
            value = default;
            return false;
        }

        value = ConvertValue<T>(variable.Value.Value);
        return true;
    }

    /// <summary>
    /// Stores the value under the name, replacing any value stored before, stamped with the time of
    /// the update.
    /// </summary>
    public static void AddOrUpdate<T>(this IHierarchicalSourceCache<AuraVariable, string> variables, string variableName, T value)
    {
        variables.AddOrUpdate(new AuraVariable(variableName, value, DateTimeOffset.Now));
    }

    public static bool TryRemove(this IHierarchicalSourceCache<AuraVariable, string> variables, string variableName)
    {
        if (!variables.Lookup(variableName).HasValue)
        {
            return false;
        }

        variables.RemoveKey(variableName);
        return true;
    }

    private static T ConvertValue<T>(object value)
    {
        return value switch
        {
            null => default,
            T typed => typed,
            _ => (T) Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture)
        };
    }
}
