using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LorraLia.Repl;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// The references tab: the assembly references of the script as its visitors keep them, the #r "assemblyName: …" and
/// #r "assemblyPath: …" lines of the script's text; an assembly of the application folder is added by name, a chosen
/// file by path (a line at the top of the script), the selected reference is removed (its line goes).
/// </summary>
public sealed partial class ScriptPropertyEditorReferencesTabViewModel : DisposableReactiveObjectWithLogger, IScriptPropertyEditorReferencesTabViewModel
{
    private static readonly Regex DirectiveParser = DirectiveParserRegex();

    private IAuraScript script;
    private string filterText = string.Empty;
    private IReadOnlyList<ScriptPropertyEditorReferenceViewItem> allAvailableAssemblies = Array.Empty<ScriptPropertyEditorReferenceViewItem>();

    public ScriptPropertyEditorReferencesTabViewModel()
    {
        ErrorProvider = new ErrorProvider().AddTo(Anchors);
        AddSelectedReferenceCommand = CommandWrapper.Create(AddSelectedReference);
        AddCustomAssemblyCommand = CommandWrapper.Create<string>(AddCustomAssembly);
        RemoveSelectedReferenceCommand = CommandWrapper.Create(RemoveSelectedReference);
    }

    public ICanSetErrors ErrorProvider { get; }

    public string Title => "References";

    public string Description => "Assemblies the script references (#r directives)";

    public string FilterText
    {
        get => filterText;
        set
        {
            RaiseAndSetIfChanged(ref filterText, value ?? string.Empty);
            Refresh();
        }
    }

    public ScriptPropertyEditorReferenceViewItem SelectedReference { get; set => RaiseAndSetIfChanged(ref field, value); }

    public IReadOnlyList<ScriptPropertyEditorReferenceViewItem> InstalledReferences { get; private set; } = Array.Empty<ScriptPropertyEditorReferenceViewItem>();

    public int InstalledReferencesCount => InstalledReferences.Count;

    public string InstalledReferencesCountText => $"{InstalledReferences.Count}";

    public bool IsInstalledReferencesTruncated => false;

    public string InstalledReferencesTruncationMessage => string.Empty;

    public IReadOnlyList<ScriptPropertyEditorReferenceViewItem> AvailableAssemblies { get; private set; } = Array.Empty<ScriptPropertyEditorReferenceViewItem>();

    public int AvailableAssembliesCount => AvailableAssemblies.Count;

    public string AvailableAssembliesCountText => $"{AvailableAssemblies.Count} of {allAvailableAssemblies.Count}";

    public bool IsAvailableAssembliesTruncated => false;

    public string AvailableAssembliesTruncationMessage => string.Empty;

    public bool IsRefreshing => false;

    public ICommandWrapper RefreshReferencesCommand { get; }

    public ICommandWrapper AddSelectedReferenceCommand { get; }

    public ICommandWrapper AddCustomAssemblyCommand { get; }

    public ICommandWrapper RemoveSelectedReferenceCommand { get; }

    public void Initialize(IAuraScript script, EnumerationOptions probingOptions, string applicationPath)
    {
        this.script = script;
        SelectedReference = null;
        allAvailableAssemblies = Directory.Exists(applicationPath)
            ? Directory.EnumerateFiles(applicationPath, "*.dll", probingOptions)
                .Select(x => new ScriptPropertyEditorReferenceViewItem
                {
                    Key = x,
                    DirectiveKind = ScriptPropertyEditorReferenceDirectiveKind.AssemblyName,
                    DirectiveValue = Path.GetFileNameWithoutExtension(x),
                    DisplayName = Path.GetFileNameWithoutExtension(x),
                    LocationText = x,
                    IsAvailable = true,
                })
                .OrderBy(x => x.DisplayName, StringComparer.OrdinalIgnoreCase)
                .ToArray()
            : Array.Empty<ScriptPropertyEditorReferenceViewItem>();
        Refresh();
    }

    private void AddSelectedReference()
    {
        if (SelectedReference is { IsAvailable: true } reference)
        {
            AddDirective($"#r \"assemblyName: {reference.DirectiveValue}\"");
        }
    }

    private void AddCustomAssembly(string path)
    {
        if (!string.IsNullOrWhiteSpace(path))
        {
            AddDirective($"#r \"assemblyPath: {path.Trim()}\"");
        }
    }

    private void AddDirective(string directive)
    {
        if (script == null)
        {
            return;
        }

        script.SourceCode = SourceText.From(directive + Environment.NewLine + script.SourceCode);
        Refresh();
    }

    private void RemoveSelectedReference()
    {
        if (SelectedReference is not { IsInstalled: true } reference || script == null)
        {
            return;
        }

        var lines = script.SourceCode.Lines.Select(x => x.ToString()).Where(x => x.Trim() != reference.Key);
        script.SourceCode = SourceText.From(string.Join(Environment.NewLine, lines));
        SelectedReference = null;
        Refresh();
    }

    private void Refresh()
    {
        InstalledReferences = script == null
            ? Array.Empty<ScriptPropertyEditorReferenceViewItem>()
            : script.SourceCode.Lines
                .Select(x => DirectiveParser.Match(x.ToString()))
                .Where(x => x.Success)
                .Select(x => new ScriptPropertyEditorReferenceViewItem
                {
                    Key = x.Value.Trim(),
                    DirectiveKind = string.Equals(x.Groups["kind"].Value, "assemblyPath", StringComparison.OrdinalIgnoreCase)
                        ? ScriptPropertyEditorReferenceDirectiveKind.AssemblyPath
                        : ScriptPropertyEditorReferenceDirectiveKind.AssemblyName,
                    DirectiveValue = x.Groups["value"].Value.Trim(),
                    DisplayName = x.Groups["value"].Value.Trim(),
                    IsInstalled = true,
                    IsCustomPath = string.Equals(x.Groups["kind"].Value, "assemblyPath", StringComparison.OrdinalIgnoreCase),
                    InstalledDirectiveKind = ScriptPropertyEditorReferenceDirectiveKind.Reference,
                    InstalledDirectiveValue = x.Groups["value"].Value.Trim(),
                })
                .Where(Matches)
                .ToArray();
        AvailableAssemblies = allAvailableAssemblies.Where(Matches).ToArray();
        RaisePropertyChanged(nameof(InstalledReferences));
        RaisePropertyChanged(nameof(AvailableAssemblies));
    }

    private bool Matches(ScriptPropertyEditorReferenceViewItem item)
    {
        return string.IsNullOrEmpty(filterText) || item.DisplayName.Contains(filterText, StringComparison.OrdinalIgnoreCase);
    }

    [GeneratedRegex("^\\s*#r\\s+\"\\s*(?<kind>assemblyName|assemblyPath)\\s*:(?<value>[^\"]+)\"\\s*$", RegexOptions.IgnoreCase)]
    private static partial Regex DirectiveParserRegex();
}
