/*
 * Holds the editable settings for packing auras and turns them into a PackAurasConfig preset and
 * back. SavePreset assigns the four core fields directly and attaches a set of extension objects,
 * each constructed from this context. LoadPreset runs every extension of a preset through the
 * nested PackConfigInitializer, which uses the extension's runtime type to choose how to write
 * values back, then restores the core fields. Enum settings are read back from strings and fall
 * back to a default when a name does not parse.
 */
using System;
using LorraLia.Shared.Services;
using TordaLor.IO;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Shared.Sharing;

public sealed class PackConfigEditorContext : DisposableReactiveObject, IPackConfigEditorContext
{
    public OSPath TargetDirectory { get; set; }

    public string ApplicationName { get; set; }

    public string AdditionalCommandLineArguments { get; set; }

    public PackConfigurationType ConfigurationType { get; set; }

    public PackAurasPackingMode PackingMode { get; set; }

    public PackScriptCompilationMode ScriptCompilationMode { get; set; }

    public PackCompatibilityType ClientVersionType { get; set; }

    public PackApplicationIconType ApplicationIconType { get; set; }

    public PackScriptProtectionMode ScriptProtectionMode { get; set; }

    public PackDistributionPolicy DistributionPolicy { get; set; }

    /// <summary>
    /// Each nullable override below keeps its previous value when a loaded preset has no extension
    /// for it, because LoadPreset only writes values it finds.
    /// </summary>
    public bool? OverridePhantomIsEnabled { get; set; }

    public bool? OverrideCheckForUpdates { get; set; }

    public bool? OverrideAutoSelectDataSource { get; set; }

    public bool? OverridePauseAurasWhenWindowIsActive { get; set; }

    public bool? OverrideSafeMode { get; set; }

    public bool? OverrideStartMinimized { get; set; }

    public bool? OverrideMinimizeToTray { get; set; }

    public bool? EnableInputSimulation { get; set; }

    public bool? EnableComputerVision { get; set; }

    /// <summary>
    /// Builds a preset whose Extensions are each given this context, while the four core fields are
    /// assigned directly onto the returned config.
    /// </summary>
    public PackAurasConfig SavePreset()
    {
        var extensions = new IPackConfigInitializer[]
        {
            new SavePhantomOverride(this),
            new SaveCapabilityFeatureOverrides(this),
            new SaveSafeModeOverride(this),
            new SaveStartMinimized(this),
            new SaveMinimizeToTray(this),
            new SaveStartMinimized(this),
            new SavePauseAurasWhenActive(this),
            new SaveAutoselectDataSource(this),
            new SaveCheckForUpdates(this),
            new SaveApplicationIconPath(this),
            new SaveVersionCompatibility(this),
            new SaveAutoupdates(this),
            new SaveScriptProtectionMode(this),
            new SaveClientPackConfig(this),
            new SaveStartupCommandLineArguments(this),
            new PrepareShareMetadata(this),
        };

        return new PackAurasConfig
        {
            ApplicationName = ApplicationName,
            TargetDirectory = TargetDirectory,
            ConfigurationType = ConfigurationType,
            PackingMode = PackingMode,
            Extensions = extensions
        };
    }

    public void LoadPreset(PackAurasConfig preset)
    {
        // A null preset leaves every property unchanged.
        if (preset == null)
        {
            return;
        }

        // One initializer serves the whole loop and writes straight into this context.
        var initializer = new PackConfigInitializer(this);
        // A null Extensions array is read as empty. The dynamic casts pick the Execute overload by
        // each extension's runtime type, so every extension type that can appear in a preset needs
        // a matching overload below.
        foreach (var extension in preset.Extensions ?? Array.Empty<IPackConfigInitializer>())
        {
            ((dynamic) initializer).Execute((dynamic) extension);
        }
        // Core fields are copied last and unconditionally, so a preset with a null name or
        // directory clears the current value.
        TargetDirectory = preset.TargetDirectory;
        ApplicationName = preset.ApplicationName;
        ConfigurationType = preset.ConfigurationType;
        PackingMode = preset.PackingMode;
    }

    /// <summary>
    /// Receives each saved extension by its concrete type and writes its value back onto the owning
    /// context.
    /// </summary>
    private sealed class PackConfigInitializer : IPackConfigInitializer
    {
        private readonly PackConfigEditorContext owner;

        public PackConfigInitializer(PackConfigEditorContext owner)
        {
            this.owner = owner;
        }

        public void Execute(SavePhantomOverride sample)
        {
            owner.OverridePhantomIsEnabled = sample.IsEnabled;
        }

        public void Execute(SaveCapabilityFeatureOverrides sample)
        {
            var overrides = sample.Overrides;
            // A missing Overrides object leaves both capability flags as they were; otherwise both
            // are copied, nulls included.
            if (overrides != null)
            {
                owner.EnableComputerVision = overrides.ComputerVision;
                owner.EnableInputSimulation = overrides.InputSimulation;
            }
        }

        public void Execute(SaveSafeModeOverride sample)
        {
            owner.OverrideSafeMode = sample.IsEnabled;
        }

        public void Execute(SaveStartMinimized sample)
        {
            owner.OverrideStartMinimized = sample.IsEnabled;
        }

        public void Execute(SaveMinimizeToTray sample)
        {
            owner.OverrideMinimizeToTray = sample.IsEnabled;
        }

        public void Execute(SavePauseAurasWhenActive sample)
        {
            owner.OverridePauseAurasWhenWindowIsActive = sample.IsEnabled;
        }

        public void Execute(SaveAutoselectDataSource sample)
        {
            owner.OverrideAutoSelectDataSource = sample.IsEnabled;
        }

        public void Execute(SaveCheckForUpdates sample)
        {
            owner.OverrideCheckForUpdates = sample.IsEnabled;
        }

        /// <summary>
        /// Enum values are stored as strings; a missing or unrecognised name falls back to the
        /// default (UseDefault here, None for the protection mode) rather than failing the load.
        /// </summary>
        public void Execute(SaveApplicationIconPath sample)
        {
            owner.ApplicationIconType = Enum.TryParse<PackApplicationIconType>(sample.ApplicationIconType, out var value) ? value : PackApplicationIconType.UseDefault;
        }

        public void Execute(SaveVersionCompatibility sample)
        {
            // An unparseable compatibility name falls back to CurrentVersion.
            owner.ClientVersionType = Enum.TryParse<PackCompatibilityType>(sample.Type, out var value) ? value : PackCompatibilityType.CurrentVersion;
        }

        public void Execute(SaveAutoupdates sample)
        {
            // An unparseable distribution policy name falls back to Any.
            owner.DistributionPolicy = Enum.TryParse<PackDistributionPolicy>(sample.distributionPolicy, out var value) ? value : PackDistributionPolicy.Any;
        }

        public void Execute(SaveScriptProtectionMode sample)
        {
            owner.ScriptProtectionMode = Enum.TryParse<PackScriptProtectionMode>(sample.Mode, out var value) ? value : PackScriptProtectionMode.None;
        }
        
        /// <summary>
        /// Nothing is read back from this extension; the empty overload lets dynamic dispatch find
        /// a match for it.
        /// </summary>
        public void Execute(SaveClientPackConfig sample)
        {
        }

        public void Execute(SaveStartupCommandLineArguments sample)
        {
            owner.AdditionalCommandLineArguments = sample.AdditionalCommandLineArguments;
        }

        /// <summary>
        /// Likewise a no-op on load, present so share metadata extensions still resolve to an
        /// overload.
        /// </summary>
        public void Execute(PrepareShareMetadata sample)
        {
        }
    }
}
