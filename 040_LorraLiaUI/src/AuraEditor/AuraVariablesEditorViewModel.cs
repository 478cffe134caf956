/*
 * Keeps a name-keyed cache of variable snapshots in step with the variables of the current source,
 * and lets the UI remove a variable by name. When Source changes, the cache is cleared, Switch
 * drops the old source's stream, and the new source's change sets are replayed into the cache. A
 * null source gives an empty change set. HasVariables follows the cache count.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using TordaLor.Common;
using TordaLor.Scaffolding;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using Unity;
using Guard = TordaLor.Guard;

namespace LorraLia.UI.AuraEditor;

/// <summary>
/// Immutable display snapshot of one variable; ValueType and ValueAsString are null when Value is
/// null.
/// </summary>
public readonly record struct AuraVariableInfo : IEquatable<AuraVariableInfo>
{
    public string Name { get; init; }

    public object Value { get; init; }

    public Type ValueType { get; init; }

    public string ValueAsString { get; init; }

    public DateTimeOffset? LastUpdateTimestamp { get; init; }
}

public class AuraVariablesEditorViewModel : AuraPropertiesEditorBase<IHasVariables>, IAuraVariablesEditor, IHasName, ICanBeSelected
{
    public AuraVariablesEditorViewModel()
    {
        Name = "Variables";
        // Keyed by Name, so an update for an existing name replaces its entry instead of adding a
        // second one.
        var variables = new SourceCache<AuraVariableInfo, string>(x => x.Name).AddTo(Anchors);
        AuraVariables = variables;

        this.WhenAnyValue(x => x.Source)
            .Do(_ => variables.Clear())
            .Select(source => source == null
                ? Observable.Return(ChangeSet<AuraVariable, string>.Empty)
                : source.Variables.Connect())
            .Switch()
            .Subscribe(changes => variables.Edit(cache =>
            {
                foreach (var change in changes)
                {
                    // Every other reason, including refresh, is treated as an upsert with a fresh
                    // snapshot.
                    if (change.Reason == ChangeReason.Remove)
                    {
                        cache.RemoveKey(change.Key);
                    }
                    else
                    {
                        cache.AddOrUpdate(ToInfo(change.Current));
                    }
                }
            }))
            .AddTo(Anchors);

        variables.CountChanged
            .Subscribe(x => HasVariables = x > 0)
            .AddTo(Anchors);

        // Removes from the source rather than the local cache, and does nothing when no source is
        // set; the removal then flows back through the subscription above.
        RemoveVariableCommand = CommandWrapper.Create<string>(name => Source?.Variables.RemoveKey(name));
    }

    public IObservableCache<AuraVariableInfo, string> AuraVariables { get; }

    public bool HasVariables { get; private set; }

    public string Name { get; }

    public bool IsSelected { get; set; }

    public ICommandWrapper RemoveVariableCommand { get; }

    private static AuraVariableInfo ToInfo(AuraVariable variable)
    {
        return new AuraVariableInfo
        {
            Name = variable.Name,
            Value = variable.Value,
            ValueType = variable.Value?.GetType(),
            ValueAsString = variable.Value?.ToString(),
            LastUpdateTimestamp = variable.LastUpdateTimestamp
        };
    }
}
