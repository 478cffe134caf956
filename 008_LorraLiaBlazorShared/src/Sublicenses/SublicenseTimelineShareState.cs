/*
 * These are the same six values, in the same order, as SublicenseTimelineLaneState.
 */
namespace LorraLia.Blazor.Shared.Sublicenses;

public enum SublicenseTimelineShareState
{
    Leased,
    Active,
    Waiting,
    Frozen,
    Expired,
    Inactive,
}
