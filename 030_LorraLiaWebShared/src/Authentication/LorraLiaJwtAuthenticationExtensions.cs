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
    /// Adds the bearer scheme that desktop clients use; with AllowAccessTokenInQueryString the token
    /// may also come as the access_token query value (for connections that cannot set headers).
    /// </summary>
    public static AuthenticationBuilder AddLorraLiaJwtBearer(this AuthenticationBuilder builder, LorraLiaJwtValidationConfiguration configuration)
    {
        var validationParameters = configuration.ToTokenValidationParameters();
        return builder.AddJwtBearer(LorraLiaAuthenticationDefaults.LegacyDesktopBearerScheme, options =>
        {
            options.TokenValidationParameters = validationParameters;
            if (configuration.AllowAccessTokenInQueryString)
            {
                options.Events = new JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        if (string.IsNullOrEmpty(context.Token) && context.Request.Query.TryGetValue("access_token", out var token))
                        {
                            context.Token = token;
                        }

                        return Task.CompletedTask;
                    }
                };
            }
        });
    }

    /// <summary>
    /// Tokens must be signed with the configured RSA public key (PEM or base64 SubjectPublicKeyInfo),
    /// carry the configured issuer and audience, and be within their lifetime give or take ClockSkew.
    /// An incomplete configuration throws rather than accepting every token.
    /// </summary>
    public static TokenValidationParameters ToTokenValidationParameters(this LorraLiaJwtValidationConfiguration configuration)
    {
        if (!configuration.IsValid)
        {
            throw new InvalidOperationException("JWT validation requires Issuer, Audience and PublicKey to be configured");
        }

        var rsa = RSA.Create();
        var publicKey = configuration.PublicKey.Trim();
        if (publicKey.StartsWith("-----BEGIN", StringComparison.Ordinal))
        {
            rsa.ImportFromPem(publicKey);
        }
        else
        {
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
        }

        return new TokenValidationParameters
        {
            ValidateIssuer = true,
            ValidIssuer = configuration.Issuer,
            ValidateAudience = true,
            ValidAudience = configuration.Audience,
            ValidateLifetime = true,
            RequireExpirationTime = true,
            ClockSkew = configuration.ClockSkew,
            ValidateIssuerSigningKey = true,
            RequireSignedTokens = true,
            IssuerSigningKey = new RsaSecurityKey(rsa),
        };
    }
}
