using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraEditor;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.ViewModels;
using LorraLia.UI.EventViewer;
using LorraLia.UI.MainWindow.Models;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Sharing.ViewModels;
using LorraLia.UI.FolderEditor;
using LorraLia.UI.Bindings.ViewModels;
using LorraLia.Shared.Items;
using DynamicData.Binding;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.MainWindow.ViewModels;

/// <summary>
/// The main window: the aura tree, the editor of the selected item, the secondary panel (event log, aura variables)
/// and the blocks other parts add to its areas; its settings are LorraLiaMainWindowConfig.
/// </summary>
public sealed class MainWindowViewModel : DisposableReactiveObjectWithLogger, IMainWindowBlocksRegistrator
{
    private readonly IUnityContainer container;

    public MainWindowViewModel(
        IUnityContainer container,
        WebAuraTreeAdapter auraTree,
        MainWindowSecondaryPanel secondaryPanel,
        HasErrorsEditor errorsEditor,
        IConfigProvider<LorraLiaMainWindowConfig> configProvider)
    {
        this.container = container;
        AuraTree = auraTree.AddTo(Anchors);
        SecondaryPanel = secondaryPanel.AddTo(Anchors);
        ErrorsEditor = errorsEditor.AddTo(Anchors);
        Config = configProvider.ActualConfig;

        BindingsEditor = container.Resolve<AuraBindingsEditorViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<AuraEventLogViewerViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<AuraVariablesEditorViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<IExportMessageBoxViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<IImportMessageBoxViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<IPackMessageBoxViewModel>().AddTo(Anchors);
        AddSecondaryPanelItem<MainWindowSettingsViewModel>().AddTo(Anchors);

        // An option changed in the settings tab is saved there; the window (App) applies it from Config.
        SecondaryPanel.Tabs.Select(x => x.Content).OfType<MainWindowSettingsViewModel>().Single()
            .WhenAnyPropertyChanged()
            .Subscribe(_ => Config = configProvider.ActualConfig)
            .AddTo(Anchors);

        AuraTree.WhenAnyValue(x => x.SelectedItem)
            .Select(x => (x?.Content as EyeItemTreeViewItemViewModel)?.Item)
            .Subscribe(x =>
            {
                SelectedItem = x;
                BindingsEditor.Value = x;
                FolderEditor?.Dispose();
                FolderEditor = x is EyeFolder folder ? new FolderEditorViewModel(folder, container.Resolve<LorraLia.UI.Sync.AuraFolderSyncService>()) : null;
                ErrorsEditor.Source = x as IHasErrors;
                foreach (var tab in SecondaryPanel.Tabs)
                {
                    if (tab.Content is AuraVariablesEditorViewModel variablesEditor)
                    {
                        variablesEditor.Source = x as IHasVariables;
                    }
                    else if (tab.Content is ExportMessageBoxViewModel exportScreen)
                    {
                        exportScreen.Source = x;
                    }
                    else if (tab.Content is PackMessageBoxViewModel packScreen)
                    {
                        packScreen.Source = x;
                    }
                }
            })
            .AddTo(Anchors);
    }

    public WebAuraTreeAdapter AuraTree { get; }

    public MainWindowSecondaryPanel SecondaryPanel { get; }

    /// <summary>
    /// The window's options as last saved.
    /// </summary>
    public LorraLiaMainWindowConfig Config { get; private set; }

    /// <summary>
    /// The errors of the selected item, where it lists them (IHasErrors).
    /// </summary>
    public HasErrorsEditor ErrorsEditor { get; }

    /// <summary>
    /// The item selected in the tree, which MainWindowItemEditor edits.
    /// </summary>
    public IEyeItem SelectedItem { get; private set; }

    /// <summary>
    /// The bindings of the selected item.
    /// </summary>
    public AuraBindingsEditorViewModel BindingsEditor { get; }

    /// <summary>
    /// The editor of the selected item when it is a folder.
    /// </summary>
    public FolderEditorViewModel FolderEditor { get; private set; }

    public ObservableCollection<ContentBlock> StatusBarItemsLeft { get; } = new();

    public ObservableCollection<ContentBlock> StatusBarItemsRight { get; } = new();

    public ObservableCollection<ContentBlock> TitleBarItemsLeft { get; } = new();

    public ObservableCollection<ContentBlock> TitleBarItemsRight { get; } = new();

    public ObservableCollection<ContentBlock> TreeHeaderItems { get; } = new();

    public ObservableCollection<ContentBlock> MainPanelItems { get; } = new();

    public IDisposable AddStatusBarItemLeft<T>(object dataTemplateKey = null) => AddTo<T>(StatusBarItemsLeft, dataTemplateKey);

    public IDisposable AddStatusBarItemRight<T>(object dataTemplateKey = null) => AddTo<T>(StatusBarItemsRight, dataTemplateKey);

    public IDisposable AddTitleBarRightItem<T>(object dataTemplateKey = null) => AddTo<T>(TitleBarItemsRight, dataTemplateKey);

    public IDisposable AddTitleBarLeftItem<T>(object dataTemplateKey = null) => AddTo<T>(TitleBarItemsLeft, dataTemplateKey);

    public IDisposable AddTreeHeaderItem<T>(object dataTemplateKey = null) => AddTo<T>(TreeHeaderItems, dataTemplateKey);

    public IDisposable AddMainPanelItem<T>(object dataTemplateKey = null) => AddTo<T>(MainPanelItems, dataTemplateKey);

    public IDisposable AddSecondaryPanelItem<T>(object dataTemplateKey = null)
    {
        var block = CreateBlock<T>(dataTemplateKey);
        SecondaryPanel.Add(block);
        return Disposable.Create(() =>
        {
            SecondaryPanel.Remove(block);
            block.Dispose();
        });
    }

    private IDisposable AddTo<T>(ObservableCollection<ContentBlock> area, object dataTemplateKey)
    {
        var block = CreateBlock<T>(dataTemplateKey);
        area.Add(block);
        return Disposable.Create(() =>
        {
            area.Remove(block);
            block.Dispose();
        });
    }

    /// <summary>
    /// The block's content comes from the container; it is disposed with the block.
    /// </summary>
    private ContentBlock CreateBlock<T>(object dataTemplateKey)
    {
        var content = container.Resolve<T>();
        var block = new ContentBlock(content, dataTemplateKey);
        if (content is IDisposable disposable)
        {
            block.Anchors.Add(disposable);
        }
        return block;
    }
}
