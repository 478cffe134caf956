using System.IdentityModel.Tokens.Jwt;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Claim names shared by token issuer and reader; renaming either breaks reading tokens already
/// issued.
/// </summary>
[PublicAPI]
public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";
}
