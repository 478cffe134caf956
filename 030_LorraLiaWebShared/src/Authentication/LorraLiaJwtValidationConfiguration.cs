/*
 * Settings for the legacy desktop JWT bearer scheme, which refuses every token when they are not
 * valid.
 */
using System;

namespace LorraLia.Web.Shared.Authentication;

public sealed record LorraLiaJwtValidationConfiguration
{
    public string Issuer { get; set; } = AuraAccessTokenService.TokenIssuer;

    public string Audience { get; set; } = AuraAccessTokenService.TokenIssuer;

    public string PublicKey { get; set; } = string.Empty;

    public TimeSpan ClockSkew { get; set; } = TimeSpan.FromMinutes(5);

    public bool AllowAccessTokenInQueryString { get; set; }

    /// <summary>
    /// Only when issuer, audience and public key are all non-blank is a signing key built from
    /// PublicKey.
    /// </summary>
    public bool IsValid => !string.IsNullOrWhiteSpace(Issuer) && !string.IsNullOrWhiteSpace(Audience) && !string.IsNullOrWhiteSpace(PublicKey);
}
