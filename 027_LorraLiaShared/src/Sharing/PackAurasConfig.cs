/*
 * Serializable record holding the settings for packing auras into a distributable application:
 * output directory and name, startup, client config and feature overrides, icon, compatibility,
 * packing, distribution and script handling, plus extension initializers. It carries an int
 * Version through IPoeEyeConfigVersioned.
 */
using System;
using TordaLor.IO;
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

/// <summary>
/// Record equality compares each property, but the Extensions array is compared by reference, so
/// two configs with equal but separate arrays are not equal.
/// </summary>
[Serializable]
public sealed record PackAurasConfig : IPoeEyeConfigVersioned, IEquatable<PackAurasConfig>
{
    public OSPath TargetDirectory { get; set; }
    
    public string ApplicationName { get; set; }
    
    public PackConfigurationType ConfigurationType { get; set; }
    
    public PackStartupConfig StartupConfig { get; set; }
    
    public PackClientConfigOverrides ConfigOverrides { get; set; }
    
    public PackClientFeatureOverrides FeatureOverrides { get; set; }

    public PackApplicationIconType ApplicationIconType { get; set; }

    public PackCompatibilityType CompatibilityType { get; set; }

    public PackAurasPackingMode PackingMode { get; set; }

    public PackDistributionPolicy DistributionPolicy { get; set; }

    public PackScriptCompilationMode ScriptCompilationMode { get; set; }

    public PackScriptProtectionMode ScriptProtectionMode { get; set; }

    public Version CompatibleVersion { get; set; }

    /// <summary>
    /// The other settings of a preset, one entry each (PackConfigEditorContext.SavePreset).
    /// </summary>
    public IPackConfigInitializer[] Extensions { get; set; }

    public int Version { get; set; }

    public override string ToString()
    {
        // Nested configs print through their own ToString; ScriptProtectionMode, CompatibleVersion
        // and Extensions do not appear in this text.
        return $"PackAurasConfig({nameof(TargetDirectory)}: {TargetDirectory}, {nameof(ApplicationName)}: {ApplicationName}, {nameof(ConfigurationType)}: {ConfigurationType}, {nameof(StartupConfig)}: {StartupConfig}, {nameof(ConfigOverrides)}: {ConfigOverrides}, {nameof(FeatureOverrides)}: {FeatureOverrides}, {nameof(ApplicationIconType)}: {ApplicationIconType}, {nameof(CompatibilityType)}: {CompatibilityType}, {nameof(PackingMode)}: {PackingMode}, {nameof(DistributionPolicy)}: {DistributionPolicy}, {nameof(ScriptCompilationMode)}: {ScriptCompilationMode}, {nameof(Version)}: {Version})";
    }
}
