/*
 * Immutable record of five feature flags, compared by value.
 */
namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineCapabilities(
    bool ShowRuntimeLeases,
    bool AllowOpenShare,
    bool AllowViewport,
    bool AllowMutations,
    bool AllowHardwareReset);
