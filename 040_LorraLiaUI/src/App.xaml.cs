using System.Windows;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.Controls.Overlay;
using LorraLia.UI.Prism;
using TordaLor.Blazor.Wpf;
using Unity;

namespace LorraLia.UI;

public partial class App
{
    /// <summary>
    /// The parts' own registrations (LorraLiaStartRegistrations), after the core ones; then the overlays of the
    /// active auras are shown (010 AuraOverlaysController over 049's overlay window controller, WPF-bound).
    /// </summary>
    protected override void RegisterParts(IUnityContainer container)
    {
        container.AddExtension(new LorraLiaStartRegistrations(TordaLor.Modularity.AppArguments.Instance.Arguments));
        container.Resolve<AuraOverlaysController>();
    }

    /// <summary>
    /// The main window shows the main-window view model through its Blazor view.
    /// </summary>
    protected override Window CreateMainWindow()
    {
        var window = base.CreateMainWindow();
        window.Content = new BlazorContentControl
        {
            Container = Container,
            DataContext = Container.Resolve<MainWindowViewModel>()
        };
        return window;
    }
}
