/*
 * Variables accessor that holds nothing: Count stays 0, Contains reports false, writes through
 * AddOrUpdate or the indexer are dropped, reads give null or default(T), and enumeration yields no
 * items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Scaffolding;

public class VariablesAccessor : IVariablesAccessor
{
    public int Count { get; }
    public bool Contains(string variableName)
    {
        return false;
    }

    public void AddOrUpdate<T>(string variableName, T value)
    {
        
    }

    public void AddOrUpdate<T>(string variableName, T value, Func<T, T> updater)
    {
    }

    /// <summary>
    /// Sets value to default(T) and returns false.
    /// </summary>
    public bool TryGetValue<T>(string variableName, out T value)
    {
        value = default;
        return default;
    }

    public object this[string variableName]
    {
        get => null;
        set { }
    }

    public IEnumerator<AuraVariable> GetEnumerator()
    {
        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public T GetValue<T>(string variableName, T defaultValue)
    {
        return default;
    }

    public T GetValue<T>(string variableName)
    {
        return default;
    }

    /// <summary>
    /// Returns a new ScriptVariable&lt;T&gt; on every call, not tied to any stored value.
    /// </summary>
    public ScriptVariable<T> Get<T>(string variableName)
    {
        return new();
    }
}
