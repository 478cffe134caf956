namespace LorraLia.Web.Shared.Authentication;

/// <summary>
/// Access tokens issued for auras; TokenIssuer is the issuer and default audience of every such
/// token.
/// </summary>
public static class AuraAccessTokenService
{
    public const string TokenIssuer = "LorraLia";
}
