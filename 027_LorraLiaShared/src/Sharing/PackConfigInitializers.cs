namespace LorraLia.Shared.Sharing;

/// <summary>
/// One setting of a pack preset, kept in PackAurasConfig.Extensions: an entry takes its value from the editor
/// context when SavePreset makes it, and LoadPreset hands it to the Execute overload of its type.
/// </summary>
public interface IPackConfigInitializer
{
}

/// <summary>
/// An override entry: null leaves the packed client's own setting in place.
/// </summary>
public abstract record PackOverrideEntry : IPackConfigInitializer
{
    public bool? IsEnabled { get; init; }
}

public sealed record SavePhantomOverride : PackOverrideEntry
{
    public SavePhantomOverride() { }

    public SavePhantomOverride(IPackConfigEditorContext context) => IsEnabled = context.OverridePhantomIsEnabled;
}

public sealed record SaveSafeModeOverride : PackOverrideEntry
{
    public SaveSafeModeOverride() { }

    public SaveSafeModeOverride(IPackConfigEditorContext context) => IsEnabled = context.OverrideSafeMode;
}

public sealed record SaveStartMinimized : PackOverrideEntry
{
    public SaveStartMinimized() { }

    public SaveStartMinimized(IPackConfigEditorContext context) => IsEnabled = context.OverrideStartMinimized;
}

public sealed record SaveMinimizeToTray : PackOverrideEntry
{
    public SaveMinimizeToTray() { }

    public SaveMinimizeToTray(IPackConfigEditorContext context) => IsEnabled = context.OverrideMinimizeToTray;
}

public sealed record SavePauseAurasWhenActive : PackOverrideEntry
{
    public SavePauseAurasWhenActive() { }

    public SavePauseAurasWhenActive(IPackConfigEditorContext context) => IsEnabled = context.OverridePauseAurasWhenWindowIsActive;
}

public sealed record SaveAutoselectDataSource : PackOverrideEntry
{
    public SaveAutoselectDataSource() { }

    public SaveAutoselectDataSource(IPackConfigEditorContext context) => IsEnabled = context.OverrideAutoSelectDataSource;
}

public sealed record SaveCheckForUpdates : PackOverrideEntry
{
    public SaveCheckForUpdates() { }

    public SaveCheckForUpdates(IPackConfigEditorContext context) => IsEnabled = context.OverrideCheckForUpdates;
}

public sealed record SaveCapabilityFeatureOverrides : IPackConfigInitializer
{
    public SaveCapabilityFeatureOverrides() { }

    public SaveCapabilityFeatureOverrides(IPackConfigEditorContext context) => Overrides = new PackClientFeatureOverrides
    {
        ComputerVision = context.EnableComputerVision,
        InputSimulation = context.EnableInputSimulation
    };

    public PackClientFeatureOverrides Overrides { get; init; }
}

/// <summary>
/// The enum entries keep the member's name, as the enums are written (StringEnumConverter).
/// </summary>
public sealed record SaveApplicationIconPath : IPackConfigInitializer
{
    public SaveApplicationIconPath() { }

    public SaveApplicationIconPath(IPackConfigEditorContext context) => ApplicationIconType = context.ApplicationIconType.ToString();

    public string ApplicationIconType { get; init; }
}

public sealed record SaveVersionCompatibility : IPackConfigInitializer
{
    public SaveVersionCompatibility() { }

    public SaveVersionCompatibility(IPackConfigEditorContext context) => Type = context.ClientVersionType.ToString();

    public string Type { get; init; }
}

public sealed record SaveAutoupdates : IPackConfigInitializer
{
    public SaveAutoupdates() { }

    public SaveAutoupdates(IPackConfigEditorContext context) => distributionPolicy = context.DistributionPolicy.ToString();

    public string distributionPolicy { get; init; }
}

public sealed record SaveScriptProtectionMode : IPackConfigInitializer
{
    public SaveScriptProtectionMode() { }

    public SaveScriptProtectionMode(IPackConfigEditorContext context) => Mode = context.ScriptProtectionMode.ToString();

    public string Mode { get; init; }
}

public sealed record SaveStartupCommandLineArguments : IPackConfigInitializer
{
    public SaveStartupCommandLineArguments() { }

    public SaveStartupCommandLineArguments(IPackConfigEditorContext context) => AdditionalCommandLineArguments = context.AdditionalCommandLineArguments;

    public string AdditionalCommandLineArguments { get; init; }
}

/// <summary>
/// Made on save only; LoadPreset restores nothing from it.
/// </summary>
public sealed record SaveClientPackConfig : IPackConfigInitializer
{
    public SaveClientPackConfig() { }

    public SaveClientPackConfig(IPackConfigEditorContext context) { }
}

/// <summary>
/// Made on save only; LoadPreset restores nothing from it.
/// </summary>
public sealed record PrepareShareMetadata : IPackConfigInitializer
{
    public PrepareShareMetadata() { }

    public PrepareShareMetadata(IPackConfigEditorContext context) { }
}
