using LorraLia.DefaultAuras.Prism;
using LorraLia.UI.Prism.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow.ViewModels;

/// <summary>
/// The settings tab of the main window: the window's own options (LorraLiaMainWindowConfig, saved on each change)
/// and the settings pages of the parts (013's DefaultAurasSettingsViewModel).
/// </summary>
public sealed class MainWindowSettingsViewModel : DisposableReactiveObject
{
    private readonly IConfigProvider<LorraLiaMainWindowConfig> configProvider;

    public MainWindowSettingsViewModel(IConfigProvider<LorraLiaMainWindowConfig> configProvider, DefaultAurasSettingsViewModel defaultAuras)
    {
        this.configProvider = configProvider;
        DefaultAuras = defaultAuras;
    }

    public DefaultAurasSettingsViewModel DefaultAuras { get; }

    public bool StartMinimized
    {
        get => configProvider.ActualConfig.StartMinimized;
        set => configProvider.Save(configProvider.ActualConfig with { StartMinimized = value });
    }

    public bool MinimizeToTray
    {
        get => configProvider.ActualConfig.MinimizeToTray;
        set => configProvider.Save(configProvider.ActualConfig with { MinimizeToTray = value });
    }

    public bool ShowInTaskbar
    {
        get => configProvider.ActualConfig.ShowInTaskbar;
        set => configProvider.Save(configProvider.ActualConfig with { ShowInTaskbar = value });
    }

    public bool ShowInTray
    {
        get => configProvider.ActualConfig.ShowInTray;
        set => configProvider.Save(configProvider.ActualConfig with { ShowInTray = value });
    }

    public bool Topmost
    {
        get => configProvider.ActualConfig.Topmost;
        set => configProvider.Save(configProvider.ActualConfig with { Topmost = value });
    }

    public bool ShowEventLog
    {
        get => configProvider.ActualConfig.ShowEventLog;
        set => configProvider.Save(configProvider.ActualConfig with { ShowEventLog = value });
    }

    public bool PauseAurasWhenWindowIsActive
    {
        get => configProvider.ActualConfig.PauseAurasWhenWindowIsActive;
        set => configProvider.Save(configProvider.ActualConfig with { PauseAurasWhenWindowIsActive = value });
    }

    public bool HandleLorraLiaLinks
    {
        get => configProvider.ActualConfig.HandleLorraLiaLinks;
        set => configProvider.Save(configProvider.ActualConfig with { HandleLorraLiaLinks = value });
    }

    public override string ToString() => "Settings";
}
