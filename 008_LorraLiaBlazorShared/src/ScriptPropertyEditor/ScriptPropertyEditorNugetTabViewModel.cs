using System;
using System.Collections.Generic;
using System.Linq;
using LorraLia.Repl;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// The NuGet tab: the script's package references (filtered by FilterText), a package added as "Id Version" and the
/// selected one removed, each change made on the script and so saved with it. Nothing is searched: the resolver's
/// search asks the public feed, so the available list stays empty.
/// </summary>
public sealed class ScriptPropertyEditorNugetTabViewModel : DisposableReactiveObjectWithLogger, IScriptPropertyEditorNugetTabViewModel
{
    private IAuraScript script;
    private string filterText = string.Empty;

    public ScriptPropertyEditorNugetTabViewModel()
    {
        ErrorProvider = new ErrorProvider().AddTo(Anchors);
        AddPackageCommand = CommandWrapper.Create<string>(AddPackage);
        RemovePackageCommand = CommandWrapper.Create(RemoveSelectedPackage);
    }

    public ICanSetErrors ErrorProvider { get; }

    public string FilterText
    {
        get => filterText;
        set
        {
            RaiseAndSetIfChanged(ref filterText, value ?? string.Empty);
            Refresh();
        }
    }

    public IReadOnlyList<ScriptPropertyEditorNugetPackageViewItem> InstalledPackages { get; private set; } = Array.Empty<ScriptPropertyEditorNugetPackageViewItem>();

    public int InstalledPackagesCount => InstalledPackages.Count;

    public string InstalledPackagesCountText => $"{InstalledPackages.Count} of {script?.PackageReferences.Length ?? 0}";

    public bool IsInstalledPackagesTruncated => false;

    public string InstalledPackagesTruncationMessage => string.Empty;

    public IReadOnlyList<ScriptPropertyEditorNugetPackageViewItem> AvailablePackages { get; } = Array.Empty<ScriptPropertyEditorNugetPackageViewItem>();

    public int AvailablePackagesCount => AvailablePackages.Count;

    public string AvailablePackagesCountText => $"{AvailablePackages.Count}";

    public bool IsAvailablePackagesTruncated => false;

    public string AvailablePackagesTruncationMessage => string.Empty;

    public ScriptPropertyEditorNugetPackageViewItem SelectedPackage { get; set => RaiseAndSetIfChanged(ref field, value); }

    public IReadOnlyList<string> SelectedPackageVersions => SelectedPackage == null ? Array.Empty<string>() : new[] { SelectedPackage.InstalledVersion };

    public IReadOnlyList<string> SelectedPackageDependencies { get; } = Array.Empty<string>();

    public string SelectedVersion { get; set; }

    public bool IsSearching => false;

    public bool IsRefreshingAvailablePackages => false;

    public ICommandWrapper SearchAvailablePackagesCommand { get; }

    public ICommandWrapper AddPackageCommand { get; }

    public ICommandWrapper RemovePackageCommand { get; }

    public void Initialize(IAuraScript script)
    {
        this.script = script;
        SelectedPackage = null;
        Refresh();
    }

    /// <summary>
    /// Adds the package given as "Id Version" (or "Id/Version", or the Id alone) to the script.
    /// </summary>
    private void AddPackage(string reference)
    {
        var parts = (reference ?? string.Empty).Split(new[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 0 || script == null)
        {
            return;
        }

        script.AddPackageReferences(parts.Length > 1 ? new CsharpPackageReference(parts[0], parts[1]) : new CsharpPackageReference(parts[0]));
        Refresh();
    }

    private void RemoveSelectedPackage()
    {
        if (SelectedPackage is not { } package || script == null)
        {
            return;
        }

        script.RemovePackageReferences(script.PackageReferences.Where(x => x.Id == package.Id && (x.Version ?? string.Empty) == package.InstalledVersion).ToArray());
        SelectedPackage = null;
        Refresh();
    }

    private void Refresh()
    {
        InstalledPackages = script == null
            ? Array.Empty<ScriptPropertyEditorNugetPackageViewItem>()
            : script.PackageReferences
                .Where(x => string.IsNullOrEmpty(filterText) || x.Id?.Contains(filterText, StringComparison.OrdinalIgnoreCase) == true)
                .Select(x => new ScriptPropertyEditorNugetPackageViewItem { Id = x.Id ?? string.Empty, InstalledVersion = x.Version ?? string.Empty, IsInstalled = true })
                .ToArray();
        RaisePropertyChanged(nameof(InstalledPackages));
        RaisePropertyChanged(nameof(InstalledPackagesCount));
        RaisePropertyChanged(nameof(InstalledPackagesCountText));
    }
}
