using System;
using System.Collections.Generic;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.UserSpace;

/// <summary>
/// Named variable store of a host object; each name holds at most one value.
/// </summary>
public interface IVariablesAccessor : IEnumerable<AuraVariable>, ICanSetVariables
{
    int Count { get; }
    bool Contains(string variableName);
    /// <summary>
    /// Adds the variable or overwrites the value already stored under the name.
    /// </summary>
    void AddOrUpdate<T>(string variableName, T value);
    /// <summary>
    /// When the variable already exists, updater receives the current value and returns the one to
    /// store.
    /// </summary>
    void AddOrUpdate<T>(string variableName, T value,
        Func<T, T> updater);
    bool TryGetValue<T>(string variableName, out T result);

    /// <summary>
    /// Returns value if variable exists
    /// </summary>
    /// <param name="defaultValue">Value to return if no such value present</param>
    T GetValue<T>(string variableName, T defaultValue);

    /// <summary>
    /// Returns value if variable exists, default(T) otherwise
    /// </summary>
    T GetValue<T>(string variableName);

    /// <summary>
    /// Returns a typed handle that reads this store on every access rather than a copy of the
    /// value.
    /// </summary>
    ScriptVariable<T> Get<T>(string variableName);
}
