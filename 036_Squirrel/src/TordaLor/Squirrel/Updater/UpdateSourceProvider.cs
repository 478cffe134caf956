using System.Collections.Generic;
using TordaLor.Logging;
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
    /// Getters return the backing fields directly, with no copying or change notification here.
    /// </summary>
    public UpdateSourceInfo UpdateSource => updateSource;

    public string UpdateSourceId => updateSourceId;

    public IReadOnlyList<UpdateSourceInfo> KnownSources => knownSources;
}
