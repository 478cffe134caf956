/*
 * The view model contract for the package tab. It offers installed and available package lists,
 * each with a count, a count text and a truncation flag and message. For the selected package it
 * exposes its versions and dependencies and a settable chosen version. Commands search, add and
 * remove packages, and two flags report busy work.
 */
using System.Collections.Generic;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorNugetTabViewModel : IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }

    string FilterText { get; set; }

    IReadOnlyList<ScriptPropertyEditorNugetPackageViewItem> InstalledPackages { get; }

    int InstalledPackagesCount { get; }

    string InstalledPackagesCountText { get; }

    bool IsInstalledPackagesTruncated { get; }

    string InstalledPackagesTruncationMessage { get; }

    IReadOnlyList<ScriptPropertyEditorNugetPackageViewItem> AvailablePackages { get; }

    int AvailablePackagesCount { get; }

    string AvailablePackagesCountText { get; }

    bool IsAvailablePackagesTruncated { get; }

    string AvailablePackagesTruncationMessage { get; }

    ScriptPropertyEditorNugetPackageViewItem SelectedPackage { get; set; }

    /// <summary>
    /// These lists describe SelectedPackage; SelectedVersion holds the version string chosen from
    /// them.
    /// </summary>
    IReadOnlyList<string> SelectedPackageVersions { get; }

    IReadOnlyList<string> SelectedPackageDependencies { get; }

    string SelectedVersion { get; set; }

    bool IsSearching { get; }

    bool IsRefreshingAvailablePackages { get; }

    ICommandWrapper SearchAvailablePackagesCommand { get; }

    ICommandWrapper AddPackageCommand { get; }

    ICommandWrapper RemovePackageCommand { get; }

    /// <summary>
    /// Loads the package lists of the given script; called each time the tab is selected.
    /// </summary>
    void Initialize(IAuraScript script);
}
