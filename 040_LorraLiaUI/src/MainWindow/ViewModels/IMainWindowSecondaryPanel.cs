using LorraLia.UI.MainWindow.Models;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow.ViewModels;

/// <summary>
/// View-model contract for a collapsible side panel that holds content-block tabs, one of them
/// selected, with read-only visibility and a hide command.
/// </summary>
public interface IMainWindowSecondaryPanel : IDisposableReactiveObject
{
    IReadOnlyObservableCollection<IContentBlock> Tabs { get; }
    IContentBlock Selected { get; set; }
    bool IsExpanded { get; set; }
    bool IsVisible { get; }
    ICommandWrapper HideCommand { get; }
}
