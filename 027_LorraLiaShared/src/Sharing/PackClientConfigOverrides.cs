/*
 * Serializable record of optional client settings that a pack can override, each a nullable bool,
 * with an int Version through IPoeEyeConfigVersioned.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

[Serializable]
public sealed record PackClientConfigOverrides : IPoeEyeConfigVersioned, IEquatable<PackClientConfigOverrides>
{
    /// <summary>
    /// Each setting has three states (null, true and false), and under record equality null equals
    /// only null.
    /// </summary>
    public bool? PhantomIsEnabled { get; set; }
    public bool? CheckForUpdates { get; set; }
    public bool? AutoSelectDataSource { get; set; }
    public bool? PauseAurasWhenWindowIsActive { get; set; }
    public bool? SafeMode { get; set; }
    public bool? StartMinimized { get; set; }
    public bool? MinimizeToTray { get; set; }

    public int Version { get; set; }

    public override string ToString()
    {
        // A null setting prints as empty text after its colon, e.g. "SafeMode: ,".
        return $"PackClientConfigOverrides({nameof(PhantomIsEnabled)}: {PhantomIsEnabled}, {nameof(CheckForUpdates)}: {CheckForUpdates}, {nameof(AutoSelectDataSource)}: {AutoSelectDataSource}, {nameof(PauseAurasWhenWindowIsActive)}: {PauseAurasWhenWindowIsActive}, {nameof(SafeMode)}: {SafeMode}, {nameof(StartMinimized)}: {StartMinimized}, {nameof(MinimizeToTray)}: {MinimizeToTray}, {nameof(Version)}: {Version})";
    }
}
