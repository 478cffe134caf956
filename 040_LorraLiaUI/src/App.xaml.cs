using System;
using System.Windows;
using LorraLia.Shared.Scaffolding;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.Controls.Overlay;
using LorraLia.UI.Prism;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Sharing.Services;
using ReactiveUI;
using SixLabors.ImageSharp;
using TordaLor.Modularity;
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
    /// The main window shows the main-window view model through its Blazor view and takes its options
    /// (LorraLiaMainWindowConfig): its saved bounds and state (minimized with StartMinimized) at the start, Topmost and
    /// ShowInTaskbar as they change; its bounds and state are saved when it closes.
    /// </summary>
    protected override Window CreateMainWindow()
    {
        var window = base.CreateMainWindow();
        var viewModel = Container.Resolve<MainWindowViewModel>();
        window.Content = new BlazorContentControl
        {
            Container = Container,
            DataContext = viewModel
        };

        var config = viewModel.Config;
        if (!config.MainWindowBounds.IsEmpty)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = config.MainWindowBounds.X;
            window.Top = config.MainWindowBounds.Y;
            window.Width = config.MainWindowBounds.Width;
            window.Height = config.MainWindowBounds.Height;
        }

        window.WindowState = config.StartMinimized ? System.Windows.WindowState.Minimized : config.WindowState.ToWpfWindowState();
        viewModel.WhenAnyValue(x => x.Config).Subscribe(x =>
        {
            window.Topmost = x.Topmost;
            window.ShowInTaskbar = x.ShowInTaskbar;
        });
        window.Closing += (_, _) =>
        {
            var configProvider = Container.Resolve<IConfigProvider<LorraLiaMainWindowConfig>>();
            var bounds = window.RestoreBounds;
            configProvider.Save(configProvider.ActualConfig with
            {
                MainWindowBounds = new RectangleF((float) bounds.X, (float) bounds.Y, (float) bounds.Width, (float) bounds.Height),
                // A window closed minimized opens again as it was before (minimized only with StartMinimized).
                WindowState = window.WindowState == System.Windows.WindowState.Minimized ? configProvider.ActualConfig.WindowState : window.WindowState.ToWindowState()
            });
        };
        return window;
    }
}
