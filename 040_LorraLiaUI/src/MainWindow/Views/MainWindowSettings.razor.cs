using LorraLia.UI.MainWindow.ViewModels;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.UI.MainWindow.Views;

/// <summary>
/// The settings tab of the main window.
/// </summary>
[BlazorView]
public partial class MainWindowSettings : BlazorReactiveComponent<MainWindowSettingsViewModel>
{
}
