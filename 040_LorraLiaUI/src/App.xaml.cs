using System.Windows;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.Controls.Overlay;
using LorraLia.UI.Prism;
using LorraLia.UI.Sharing.Services;
using TordaLor.Blazor.Wpf;
using Unity;

namespace LorraLia.UI;

public partial class App
{
    /// <summary>
    /// A start with an import link while another instance of the same data folder runs hands the link to that
    /// instance (its IPC pipe) and exits.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        var arguments = TordaLor.Modularity.AppArguments.Instance;
        arguments.Parse(null, e.Args);
        if (ImportLinkListener.TryHandOn(arguments, e.Args))
        {
            Shutdown(0);
            return;
        }

        base.OnStartup(e);
    }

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
