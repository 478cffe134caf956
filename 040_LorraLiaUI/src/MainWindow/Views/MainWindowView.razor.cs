using LorraLia.UI.MainWindow.ViewModels;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.UI.MainWindow.Views;

/// <summary>
/// The main window's layout: title bar, aura tree, the selected item's editor, secondary panel and status bar.
/// </summary>
[BlazorView]
public partial class MainWindowView : BlazorReactiveComponent<MainWindowViewModel>
{
}
