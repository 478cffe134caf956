/*
 * Carries the outcome of one sublicense lease request: the lease, its share, a grant status and a
 * message.
 */
using LorraLia.Loader.Api;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Shared.Sharing;

public sealed record AuthenticationTokenSublicenseLeaseState
{
    public SublicenseLeaseId LeaseId { get; set; }

    public AuraShareId ShareId { get; set; }

    public SublicenseLeaseGrantStatus Status { get; set; }

    public string Message { get; set; } = null!;
}
