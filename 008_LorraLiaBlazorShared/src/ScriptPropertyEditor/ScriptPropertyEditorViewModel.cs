/*
 * View model for a script property editor. It keeps a current and an original script and builds
 * the window title from version and revision data. It also initializes a tab's view model each
 * time that tab is selected, including when the same tab is selected again. Script returns the
 * current script when one is set and the original one otherwise. While there is no current script,
 * selecting a tab only records the choice, so the tab's view model is not initialized yet.
 */
using System.Collections.Immutable;
using System.Reactive;
using LorraLia.Blazor.Shared.Controls;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Loader.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using TordaLor.Modularity;
using TordaLor.UI;
using LorraLia.Repl;
using TordaLor;
using TordaLor.Scaffolding;
using Microsoft.Extensions.DependencyInjection;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public sealed partial class ScriptPropertyEditorViewModel : DisposableReactiveObjectWithLogger, IScriptPropertyEditorViewModel, ISPEContext, IScriptPropertyEditorOperationRunner, IHasErrorProvider
{
    public ICloseController CloseController { get; set; }

    /// <summary>
    /// ScriptPropertyEditorEditSession shows only the key and version. Any other session also adds
    /// the revision and the last-modified short date and time. The version comes from the current
    /// script first.
    /// </summary>
    public string Title => EditSession is ScriptPropertyEditorEditSession
        ? $"{script.Key}; v{(currentScript?.Version ?? script.Value?.Version)}"
        : $"{script.Key}; v{(currentScript?.Version ?? script.Value?.Version)} #{script.Value?.Revision} [{script.Value?.LastModifiedAt:d} {script.Value?.LastModifiedAt:t}]";

    public ICanSetErrors ErrorProvider { get; }

    public IAuraScript Script => currentScript ?? originalScript;

    public bool IsReadOnly { get; }

    /// <summary>
    /// Returns false for every tab, regardless of IsReadOnly.
    /// </summary>
    public bool IsTabReadOnly(ScriptPropertyEditorTabKind tab)
    {
        return false;
    }

    public ScriptPropertyEditorTabKind SelectedTab
    {
        get => selectedTab;
        set
        {
            logger.Debug($"Selected tab is changed from {selectedTab} to {value}");
            selectedTab = value;
            // The tab is stored but not initialized; selecting it again after a current script
            // exists triggers the initialization.
            if (currentScript == null)
            {
                return;
            }

            switch (value)
            {
                case ScriptPropertyEditorTabKind.Overview:
                    break;
                case ScriptPropertyEditorTabKind.Nuget:
                    NugetTab.Initialize(currentScript);
                    break;
                case ScriptPropertyEditorTabKind.References:
                    // Script equals currentScript here because of the null check above. References
                    // also needs the probing options and the application path.
                    ReferencesTab.Initialize(Script, ReferenceProbingOptions, currentApplicationPath);
                    break;
                case ScriptPropertyEditorTabKind.EmbeddedResources:
                    EmbeddedResourcesTab.Initialize(currentScript);
                    break;
                default:
                    // Reached only for a tab value outside the four handled cases; selectedTab
                    // already holds that value when this throws.
                    throw new IndexOutOfRangeException($"Unknown tab: {value}");
            }
        }
    }

    public ICommandWrapper CloseCommand { get; }

    public ICommandWrapper CancelOperationCommand { get; }

    public bool IsOperationRunning { get; private set; }

    public string OperationStatusText { get; private set; }

    public IScriptPropertyEditorOverviewTabViewModel OverviewTab { get; }

    public IScriptPropertyEditorNugetTabViewModel NugetTab { get; }

    public IScriptPropertyEditorReferencesTabViewModel ReferencesTab { get; }

    public IScriptPropertyEditorEmbeddedResourcesTabViewModel EmbeddedResourcesTab { get; }
}
