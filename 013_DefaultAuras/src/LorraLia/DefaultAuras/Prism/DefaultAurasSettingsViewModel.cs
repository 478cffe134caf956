namespace LorraLia.DefaultAuras.Prism;

/// <summary>
/// Settings page of the module: edits DefaultAurasConfig, saving each change through the config provider.
/// </summary>
public sealed class DefaultAurasSettingsViewModel : DisposableReactiveObject
{
    private readonly IConfigProvider<DefaultAurasConfig> configProvider;

    public DefaultAurasSettingsViewModel(IConfigProvider<DefaultAurasConfig> configProvider)
    {
        this.configProvider = configProvider;
    }

    public string RegionSelectHotkey
    {
        get => configProvider.ActualConfig.RegionSelectHotkey;
        set
        {
            if (value == RegionSelectHotkey)
            {
                return;
            }

            configProvider.Save(configProvider.ActualConfig with { RegionSelectHotkey = value });
            RaisePropertyChanged();
        }
    }
}
