using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Squirrel.Updater;

/// <summary>
/// Exposes the update source, its identifier and the known sources as read-only properties; callers
/// cannot assign them through this type.
/// </summary>
internal sealed class UpdateSourceProvider : DisposableReactiveObject, IUpdateSourceProvider
{
    private UpdateSourceInfo updateSource;

    private string updateSourceId;

    private IReadOnlyList<UpdateSourceInfo> knownSources;

    private static readonly IFluentLog Log = typeof(UpdateSourceProvider).PrepareLogger();

    /// <summary>
    /// The known sources are the valid source of the update settings; the chosen one is the source with the
    /// settings' id, else the first known one.
    /// </summary>
    public UpdateSourceProvider(IConfigProvider<UpdateSettingsConfig> configProvider)
    {
        var config = configProvider.ActualConfig;
        knownSources = config.UpdateSource is { IsValid: true } source ? new[] { source } : Array.Empty<UpdateSourceInfo>();
        updateSource = knownSources.FirstOrDefault(x => x.Id == config.UpdateSourceId) ?? knownSources.FirstOrDefault();
        updateSourceId = updateSource?.Id;
        Log.Debug(() => $"Update source: {updateSource}, known sources: {knownSources.Count}");
    }

    /// <summary>
    /// Getters return the backing fields directly, with no copying or change notification here.
    /// </summary>
    public UpdateSourceInfo UpdateSource => updateSource;

    public string UpdateSourceId => updateSourceId;

    public IReadOnlyList<UpdateSourceInfo> KnownSources => knownSources;
}
