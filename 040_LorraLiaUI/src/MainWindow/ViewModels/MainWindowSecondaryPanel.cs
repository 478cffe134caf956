using System.Collections.ObjectModel;
using System.Linq;
using LorraLia.UI.MainWindow.Models;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow.ViewModels;

/// <summary>
/// The tabs under the editor (the event log, the aura variables); the first tab added is selected.
/// </summary>
public sealed class MainWindowSecondaryPanel : DisposableReactiveObject, IMainWindowSecondaryPanel
{
    private readonly ObservableCollection<IContentBlock> tabs = new();

    public MainWindowSecondaryPanel()
    {
        Tabs = new ReadOnlyObservableCollectionEx<IContentBlock>(tabs);
        HideCommand = CommandWrapper.Create(() => IsExpanded = false);
    }

    public IReadOnlyObservableCollection<IContentBlock> Tabs { get; }

    public IContentBlock Selected { get; set; }

    public bool IsExpanded { get; set; } = true;

    public bool IsVisible => tabs.Any();

    public ICommandWrapper HideCommand { get; }

    public void Add(IContentBlock tab)
    {
        tabs.Add(tab);
        Selected ??= tab;
        RaisePropertyChanged(nameof(IsVisible));
    }

    public void Remove(IContentBlock tab)
    {
        tabs.Remove(tab);
        if (ReferenceEquals(Selected, tab))
        {
            Selected = tabs.FirstOrDefault();
        }
        RaisePropertyChanged(nameof(IsVisible));
    }
}
