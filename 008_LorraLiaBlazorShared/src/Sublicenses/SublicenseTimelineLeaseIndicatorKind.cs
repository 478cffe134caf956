/*
 * This tells whether a lease indicator refers to the current machine or to another one.
 */
namespace LorraLia.Blazor.Shared.Sublicenses;

public enum SublicenseTimelineLeaseIndicatorKind
{
    CurrentMachine,
    OtherMachine,
}
