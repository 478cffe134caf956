using System.Security.Cryptography;
using LorraLia.Loader.Shared.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using TordaLor;

namespace LorraLia.Web.Shared.Authentication;

/// <summary>
/// Registers JWT bearer validation for the product's tokens.
/// </summary>
public static class LorraLiaJwtAuthenticationExtensions
{
    /// <summary>
    /// The legacy desktop bearer scheme: tokens of the configured issuer and audience signed with the
    /// configured public key (PEM, RSA). Without a valid configuration no key is known and every token
    /// is refused.
    /// </summary>
    public static AuthenticationBuilder AddLorraLiaJwtBearer(this AuthenticationBuilder builder, LorraLiaJwtValidationConfiguration configuration)
    {
        return builder.AddJwtBearer(LorraLiaAuthenticationDefaults.LegacyDesktopBearerScheme, options =>
        {
            options.TokenValidationParameters = new TokenValidationParameters
            {
                ValidIssuer = configuration.Issuer,
                ValidAudience = configuration.Audience,
                ClockSkew = configuration.ClockSkew,
                IssuerSigningKey = configuration.IsValid ? CreateKey(configuration.PublicKey) : null,
            };
            if (configuration.AllowAccessTokenInQueryString)
            {
                options.Events = new JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        context.Token ??= context.Request.Query["access_token"];
                        return Task.CompletedTask;
                    }
                };
            }
        });
    }

    private static SecurityKey CreateKey(string publicKeyPem)
    {
        var rsa = RSA.Create();
        rsa.ImportFromPem(publicKeyPem);
        return new RsaSecurityKey(rsa);
    }
}
