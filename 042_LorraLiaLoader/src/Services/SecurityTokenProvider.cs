using System;
using System.IdentityModel.Tokens.Jwt;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using TordaLor.Scaffolding;
using TordaLor;

namespace LorraLia.Loader.Services
{
    /// <summary>
    /// Holds what the hub handed out for the signed-in user: the credentials used, the JWT and the licence
    /// text, with the times of the last token request and update.
    /// </summary>
    public sealed class SecurityTokenProvider : DisposableReactiveObject, ISecurityTokenProvider
    {
        private readonly IClock clock;
        private UserCredentials credentials;
        private JwtSecurityToken token;
        private License license;
        private DateTimeOffset lastTokenRequestTimestamp;
        private DateTimeOffset lastTokenUpdateTimestamp;

        public SecurityTokenProvider(IClock clock)
        {
            this.clock = clock;
        }

        public UserCredentials Credentials
        {
            get => credentials;
            private set => RaiseAndSetIfChanged(ref credentials, value);
        }

        public JwtSecurityToken Token
        {
            get => token;
            private set => RaiseAndSetIfChanged(ref token, value);
        }

        public License License
        {
            get => license;
            private set => RaiseAndSetIfChanged(ref license, value);
        }

        public TimeSpan TokenTtl => CalculateTokenTimeToLive();

        public DateTimeOffset LastTokenRequestTimestamp
        {
            get => lastTokenRequestTimestamp;
            private set => RaiseAndSetIfChanged(ref lastTokenRequestTimestamp, value);
        }

        public DateTimeOffset LastTokenUpdateTimestamp
        {
            get => lastTokenUpdateTimestamp;
            private set => RaiseAndSetIfChanged(ref lastTokenUpdateTimestamp, value);
        }

        public void SetRequestTimestamp()
        {
            LastTokenRequestTimestamp = clock.UtcNow;
        }

        /// <summary>
        /// An empty text clears the token (signed out).
        /// </summary>
        public void SetToken(string jwtString)
        {
            Token = string.IsNullOrEmpty(jwtString) ? null : new JwtSecurityToken(jwtString);
            LastTokenUpdateTimestamp = clock.UtcNow;
        }

        /// <summary>
        /// An empty text clears the licence; the text is only loaded here, the licence accessor validates it.
        /// </summary>
        public void SetLicense(string licenseText)
        {
            License = string.IsNullOrEmpty(licenseText) ? null : License.Load(licenseText);
        }

        public void SetCredentials(UserCredentials credentials)
        {
            Credentials = credentials;
        }

        /// <summary>
        /// True without a token, or once half of its lifetime has passed since it was received.
        /// </summary>
        public bool NeedToRefreshToken()
        {
            if (Token == null)
            {
                return true;
            }

            return clock.UtcNow - LastTokenUpdateTimestamp >= TokenTtl / 2;
        }

        /// <summary>
        /// The token's lifetime as it was issued (from its valid-from to its valid-to time); zero without a token.
        /// </summary>
        public TimeSpan CalculateTokenTimeToLive()
        {
            if (Token == null || Token.ValidTo <= Token.ValidFrom)
            {
                return TimeSpan.Zero;
            }

            return Token.ValidTo - Token.ValidFrom;
        }
    }
}
