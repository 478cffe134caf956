/*
 * Immutable record describing one NuGet package row, with its versions, description and install
 * and update flags.
 */
namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public sealed record ScriptPropertyEditorNugetPackageViewItem
{
    /// <summary>
    /// Strings default to empty, never null, so unset fields show as blank.
    /// </summary>
    public string Id { get; init; } = string.Empty;
    public string InstalledVersion { get; init; } = string.Empty;
    public string LatestVersion { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public bool IsInstalled { get; init; }
    public bool IsUpdateAvailable { get; init; }
}
