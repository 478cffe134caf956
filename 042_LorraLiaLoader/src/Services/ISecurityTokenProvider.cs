/*
 * Contract for holding the user's credentials, JWT, license and token timing;
 * GrpcClientServiceBase reads Token and Credentials on each call to build the Authorization
 * header.
 */
using System;
using LorraLia.Loader.Shared.Api;
using System.IdentityModel.Tokens.Jwt;
using TordaLor.Scaffolding;
using Standard.Licensing;

namespace LorraLia.Loader.Services
{
    public interface ISecurityTokenProvider : IDisposableReactiveObject
    {
        UserCredentials Credentials { get; }
        JwtSecurityToken Token { get; }
        License License { get; }
        TimeSpan TokenTtl { get; }
        DateTimeOffset LastTokenRequestTimestamp { get; }
        DateTimeOffset LastTokenUpdateTimestamp { get; }
        void SetRequestTimestamp();
        /// <summary>
        /// Takes the raw JWT string; the Bearer header later sends Token.RawData back to the hub.
        /// </summary>
        void SetToken(string jwtString);
        void SetLicense(string licenseText);
        void SetCredentials(UserCredentials credentials);
        bool NeedToRefreshToken();
        TimeSpan CalculateTokenTimeToLive();
    }
}
