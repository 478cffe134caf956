namespace LorraLia.Blazor.Shared.Sublicenses;

/// <summary>
/// A lease marker shown on a lane, built from a SublicenseTimelineLeaseIndicatorSource.
/// </summary>
public sealed record SublicenseTimelineLeaseIndicatorVm(SublicenseTimelineLeaseIndicatorKind Kind, string Tooltip);

/// <summary>
/// A point on a lane's bar, placed at LeftPercent of the timeline range.
/// </summary>
public sealed record SublicenseTimelinePointVm(double LeftPercent, string Tooltip);
