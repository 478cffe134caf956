/*
 * Immutable record for one runtime lease, holding its id, grant status, label and tooltip.
 */
using LorraLia.Loader.Api;

namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineRuntimeLeaseSource(
    string LeaseId,
    SublicenseLeaseGrantStatus Status,
    string Label,
    string Tooltip);
