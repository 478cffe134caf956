using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LorraLia.Web.Shared.Authentication;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace LorraLia.Tests.WebShared
{
    public class JwtValidationConfigurationTests
    {
        private static readonly RSA ServerKey = RSA.Create(2048);

        private static LorraLiaJwtValidationConfiguration Configuration => new()
        {
            PublicKey = ServerKey.ExportSubjectPublicKeyInfoPem(),
            ClockSkew = TimeSpan.Zero,
        };

        private static string CreateToken(RSA signingKey, string issuer = AuraAccessTokenService.TokenIssuer, DateTime? expires = null)
        {
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Audience = AuraAccessTokenService.TokenIssuer,
                Subject = new ClaimsIdentity(new[] { new Claim("sub", "user") }),
                NotBefore = DateTime.UtcNow.AddHours(-2),
                Expires = expires ?? DateTime.UtcNow.AddHours(1),
                SigningCredentials = new SigningCredentials(new RsaSecurityKey(signingKey), SecurityAlgorithms.RsaSha256),
            });
        }

        [Fact]
        public async Task AcceptsATokenSignedByTheServer()
        {
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(CreateToken(ServerKey), Configuration.ToTokenValidationParameters());

            Assert.True(result.IsValid, result.Exception?.Message);
        }

        public static IEnumerable<object[]> BadTokens()
        {
            yield return new object[] { CreateToken(RSA.Create(2048)) };
            yield return new object[] { CreateToken(ServerKey, issuer: "someone-else") };
            yield return new object[] { CreateToken(ServerKey, expires: DateTime.UtcNow.AddMinutes(-1)) };
            yield return new object[] { CreateToken(ServerKey)[..^4] + "AAAA" };
        }

        [Theory]
        [MemberData(nameof(BadTokens))]
        public async Task RefusesABadToken(string token)
        {
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(token, Configuration.ToTokenValidationParameters());

            Assert.False(result.IsValid);
        }

        [Fact]
        public void RefusesToBuildParametersWithoutAKey()
        {
            Assert.Throws<InvalidOperationException>(() => new LorraLiaJwtValidationConfiguration().ToTokenValidationParameters());
        }
    }
}
