/*
 * Holds the chosen update source id and the list of known sources as observable properties that
 * raise change notifications only when a value actually differs. Static helpers pair the source
 * list with a selected id or item, and a source counts as selected when its Id equals the
 * selection's id. ApplySourceId writes an id into the update settings config only when it differs
 * from the saved one. SelectFirstSource falls back to the first known source when the current
 * selection is missing from the list or invalid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Squirrel.Updater;

internal sealed class UpdateSourceProvider : DisposableReactiveObject, IUpdateSourceProvider
{
    private static readonly IFluentLog Log = typeof(UpdateSourceProvider).PrepareLogger();

    private UpdateSourceInfo updateSource;
    private string updateSourceId;
    private IReadOnlyList<UpdateSourceInfo> knownSources;

    public UpdateSourceInfo UpdateSource => updateSource;

    public string UpdateSourceId
    {
        get => updateSourceId;
        private set
        {
            // Skipping an equal value means reassigning the same id raises no PropertyChanged, so
            // observers do not react to a non-change.
            if (Equals(updateSourceId, value))
            {
                return;
            }

            updateSourceId = value;
            RaisePropertyChanged();
        }
    }

    [UsedImplicitly]
    public IReadOnlyList<UpdateSourceInfo> KnownSources
    {
        get => knownSources;
        set
        {
            if (Equals(KnownSources, value))
            {
                return;
            }

            knownSources = value;
            RaisePropertyChanged();
        }
    }

    private static IdSelection<IReadOnlyList<UpdateSourceInfo>, string> CreateIdSelection(IReadOnlyList<UpdateSourceInfo> items, string id)
    {
        return new IdSelection<IReadOnlyList<UpdateSourceInfo>, string>(items, id);
    }

    private static ItemSelection<IReadOnlyList<UpdateSourceInfo>, UpdateSourceInfo> CreateItemSelection(IReadOnlyList<UpdateSourceInfo> items, UpdateSourceInfo item)
    {
        return new ItemSelection<IReadOnlyList<UpdateSourceInfo>, UpdateSourceInfo>(items, item);
    }

    private static bool IsSelectedSource(UpdateSourceInfo source, IdSelection<IReadOnlyList<UpdateSourceInfo>, string> selection)
    {
        return source.Id == selection.selectedId;
    }

    private void SetSourceId(string sourceId)
    {
        UpdateSourceId = sourceId;
    }

    private static void ApplySourceId(IConfigProvider<UpdateSettingsConfig> configProvider, string sourceId)
    {
        // Returning early when the saved id already matches avoids saving an unchanged config.
        if (configProvider.ActualConfig.UpdateSourceId == sourceId)
        {
            return;
        }

        Log.Debug(() => StringLookup.GetString(12207) + sourceId);
        // The with-expression builds a new config that differs only in UpdateSourceId, leaving
        // ActualConfig itself unmodified.
        var config = configProvider.ActualConfig with { UpdateSourceId = sourceId };
        configProvider.Save(config);
    }

    private void SelectFirstSource(ItemSelection<IReadOnlyList<UpdateSourceInfo>, UpdateSourceInfo> selection)
    {
        // With a null or empty list there is nothing to fall back to, so the current id stays as
        // it is.
        if (selection.items == null || selection.items.IsEmpty())
        {
            return;
        }

        // A selection that is both present in the list and valid is kept; for example, one no
        // longer in the list falls through to items[0].
        if (selection.items.Contains(selection.selected) && selection.selected.IsValid)
        {
            return;
        }

        var firstSource = selection.items[0];
        Log.Debug(() => $"Selecting first known update source: {firstSource}");
        // Assigning through the property, not the field, raises the change notification.
        UpdateSourceId = firstSource.Id;
    }
}
