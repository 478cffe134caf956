/*
 * Typed handle to one named variable in an aura's variable cache; it holds only the context and
 * name, so every read and write goes to the cache.
 */
using System;
using System.Collections.Generic;
using DynamicData;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

public partial struct ScriptVariable<T> : IEquatable<T>, IEquatable<ScriptVariable<T>>
{
    private readonly IHasVariables auraContext;
    private readonly string variableName;
    
    public bool HasValue => auraContext.Variables.Lookup(variableName).HasValue;
    
    public T Value
    {
        get
        {
            var variable = auraContext.Variables.Lookup(variableName);
            // A missing entry, or one whose value isn't a T, yields default: an entry holding the
            // int 5 read through ScriptVariable<string> gives null.
            return variable.HasValue && variable.Value.Value is T result ? result : default;
        }
        // Each write adds or updates the entry with a new AuraVariable stamped with the current
        // time.
        set => auraContext.Variables.AddOrUpdate(new AuraVariable(variableName, value, DateTimeOffset.Now));
    }

    public ScriptVariable<T> Set(T value)
    {
        Value = value;
        // Returns a copy of the struct, but it still addresses the same variable.
        return this;
    }

    public bool Remove()
    {
        return auraContext.Variables.TryRemove(variableName, out _);
    }

    public bool Equals(T other)
    {
        // Compares the current cached value, so a ScriptVariable<int> with no entry equals 0.
        return EqualityComparer<T>.Default.Equals(Value, other);
    }

    public bool Equals(ScriptVariable<T> other)
    {
        // Handles with different names are equal whenever their current values match.
        return Equals(other.Value);
    }

    public static implicit operator T(ScriptVariable<T> source) => source.Value;
}
