/*
 * An immutable, init-only snapshot of a browser sign-in attempt: its status, verification links,
 * user code, optional expiry time and optional error.
 */
using System;

namespace LorraLia.Loader.Shared.Services
{
    public sealed record BrowserAuthenticationState
    {
        public BrowserAuthenticationStatus Status { get; init; }
        public Uri VerificationUri { get; init; }
        public Uri VerificationUriComplete { get; init; }
        public string UserCode { get; init; }
        public DateTimeOffset? ExpiresAt { get; init; }
        public BrowserAuthenticationError? Error { get; init; }
    }
}
