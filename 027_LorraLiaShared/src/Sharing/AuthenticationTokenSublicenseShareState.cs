/*
 * Holds the active and total session counts for a single share.
 */
namespace LorraLia.Shared.Sharing;

public sealed record AuthenticationTokenSublicenseShareState
{
    public AuraShareId ShareId { get; set; }

    public int ActiveSessions { get; set; }

    public int TotalSessions { get; set; }
}
