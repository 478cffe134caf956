/*
 * These are the same six values, in the same order, as SublicenseTimelineShareState.
 */
namespace LorraLia.Blazor.Shared.Sublicenses;

public enum SublicenseTimelineLaneState
{
    Leased,
    Active,
    Waiting,
    Frozen,
    Expired,
    Inactive,
}
