using System;
using System.Collections;
using System.Collections.Generic;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Api;

/// <summary>
/// The variables of the item the script runs in (its context), and those of other items found by path from the
/// context's folder; every value is read and written through the item's variable store.
/// </summary>
public sealed class VariablesScriptingApi : ScriptingApiBase, IVariablesScriptingApi
{
    public override string Name => "Variables";

    private IHasVariables Source => ScriptingAccessors.VariablesOf(Context);

    public int Count => Source.Variables.Count;

    public object this[string key]
    {
        get => Source[key];
        set => Source[key] = value;
    }

    public bool Contains(string variableName)
    {
        return Source.Variables.Lookup(variableName).HasValue;
    }

    public void AddOrUpdate<T>(string variableName, T value)
    {
        Get<T>(variableName).Set(value);
    }

    public void AddOrUpdate<T>(string variableName, T value, Func<T, T> updater)
    {
        var variable = Get<T>(variableName);
        variable.Set(variable.TryGetValue(out var current) ? updater(current) : value);
    }

    public bool TryGetValue<T>(string variableName, out T result)
    {
        return Get<T>(variableName).TryGetValue(out result);
    }

    public T GetValue<T>(string variableName, T defaultValue)
    {
        return TryGetValue<T>(variableName, out var value) ? value : defaultValue;
    }

    public T GetValue<T>(string variableName)
    {
        return Get<T>(variableName).Get();
    }

    public ScriptVariable<T> Get<T>(string variableName)
    {
        return new ScriptVariable<T>(Source, variableName);
    }

    public ScriptVariable<T> Get<T>(string itemPath, string variableName)
    {
        var item = Services.FindByPath(Context.Path, itemPath) ?? throw new KeyNotFoundException($"Item {itemPath} is not found");
        return new ScriptVariable<T>(ScriptingAccessors.VariablesOf(item), variableName);
    }

    public ScriptVariable<T> Get<T>(IHasVariables source, string variableName)
    {
        return new ScriptVariable<T>(source, variableName);
    }

    public IEnumerator<AuraVariable> GetEnumerator()
    {
        return Source.Variables.Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
