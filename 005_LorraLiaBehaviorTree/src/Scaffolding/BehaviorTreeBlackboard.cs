using System;
using System.Collections;
using System.Collections.Generic;
using DynamicData;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Scaffolding;

/// <summary>
/// The variables a behavior tree's nodes share while it runs (not saved): the root holds one, and every node of the
/// tree is handed it.
/// </summary>
public sealed class BehaviorTreeBlackboard : DisposableReactiveObject, IBehaviorTreeBlackboard, IHasVariables
{
    private readonly HierarchicalSourceCache<AuraVariable, string> variables = new(x => x.Name);

    public BehaviorTreeBlackboard()
    {
        variables.AddTo(Anchors);
    }

    public IHierarchicalSourceCache<AuraVariable, string> Variables => variables;

    public int Count => variables.Count;

    public object this[string key]
    {
        get => variables.Lookup(key) is { HasValue: true } variable ? variable.Value.Value : null;
        set => variables.AddOrUpdate(new AuraVariable(key, value, DateTimeOffset.Now));
    }

    public bool Contains(string variableName)
    {
        return variables.Lookup(variableName).HasValue;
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
        return new ScriptVariable<T>(this, variableName);
    }

    public IEnumerator<AuraVariable> GetEnumerator()
    {
        return variables.Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
