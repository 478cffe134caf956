/*
 * Names for the Basic authentication scheme and the policy that combines identity and Basic
 * schemes.
 */
namespace LorraLia.Web.Shared.Scaffolding;

public static class BasicAuthenticationDefaults
{
    public const string AuthenticationScheme = "BasicAuthentication";

    public const string IdentityAndBasicSchemesPolicyName = "IdentityAndBasicSchemesPolicy";
}
