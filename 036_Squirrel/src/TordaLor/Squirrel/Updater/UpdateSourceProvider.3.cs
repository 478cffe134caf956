/*
 * Keeps the known update sources in a keyed cache and exposes them as a read-only collection.
 * Alongside them it holds a single selected UpdateSource that raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using log4net;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Squirrel.Updater;

internal sealed class UpdateSourceProvider : DisposableReactiveObject, IUpdateSourceProvider
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(UpdateSourceProvider));

    private readonly IConfigProvider<UpdateSettingsConfig> configProvider;

    /// <summary>
    /// AddSource looks entries up by source.Uri, so that value acts as the key.
    /// </summary>
    private readonly ISourceCache<UpdateSourceInfo, string> sourceCache;

    private UpdateSourceInfo updateSource;

    private readonly ReadOnlyObservableCollection<UpdateSourceInfo> knownSources;

    public UpdateSourceInfo UpdateSource
    {
        get
        {
            return updateSource;
        }
        set
        {
            RaiseAndSetIfChanged(ref updateSource, value);
        }
    }

    public ReadOnlyObservableCollection<UpdateSourceInfo> KnownSources => knownSources;

    /// <summary>
    /// This is an iterator method, so the config is only read and logged when the result is
    /// enumerated. It yields the configured source, or nothing if that source is not valid.
    /// </summary>
    private IEnumerable<UpdateSourceInfo> LoadSourcesFromConfig()
    {
        Log.Debug($"Resolving {typeof(UpdateSettingsConfig)} from {configProvider}");
        UpdateSourceInfo configSource = configProvider.ActualConfig.UpdateSource;
        Log.Debug($"Loaded update settings {configSource} - valid ({configSource.IsValid})");
        if (configSource.IsValid)
        {
            yield return configSource;
        }
    }

    public void AddSource(UpdateSourceInfo source)
    {
        Optional<UpdateSourceInfo> optional = sourceCache.Lookup(source.Uri);
        Log.Debug(optional.HasValue ? $"Source {optional.Value} already exists, will overwrite the existing one {source}" : $"Adding source {source} to collection");
        // An existing entry with the same key is replaced rather than duplicated; the lookup above
        // only chooses the log message.
        sourceCache.AddOrUpdate(source);
    }
}
