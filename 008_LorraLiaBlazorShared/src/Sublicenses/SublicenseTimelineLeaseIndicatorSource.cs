/*
 * Pairs a lease-indicator kind with its tooltip in an immutable record whose Deconstruct yields
 * both in that order.
 */
namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineLeaseIndicatorSource
{
    public SublicenseTimelineLeaseIndicatorKind Kind { get; init; }
    public string Tooltip { get; init; } = null!;

    public void Deconstruct(out SublicenseTimelineLeaseIndicatorKind Kind, out string Tooltip)
    {
        Kind = this.Kind;
        Tooltip = this.Tooltip;
    }
}
