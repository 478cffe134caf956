using System;
using System.Linq;
using System.Reactive.Linq;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Prism;
using LorraLia.Loader.Shared.Scaffolding;
using ReactiveUI;
using Standard.Licensing;
using Standard.Licensing.Validation;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Services
{
    /// <summary>
    /// The licence the hub handed out, once it passes the validation chain (expiry, signature against the
    /// product's public key, application version and, when signed in, the user name); otherwise none.
    /// </summary>
    public sealed class LicenseAccessor : DisposableReactiveObject, ILicenseAccessor
    {
        private static readonly IFluentLog Log = typeof(LicenseAccessor).PrepareLogger();

        private readonly ISecurityTokenProvider tokenProvider;
        private License activeLicense;

        public LicenseAccessor(ISecurityTokenProvider tokenProvider)
        {
            this.tokenProvider = tokenProvider;
            tokenProvider.WhenAnyValue(x => x.License, x => x.Credentials)
                .Subscribe(x => ActiveLicense = Validate(x.Item1))
                .AddTo(Anchors);
        }

        public License ActiveLicense
        {
            get => activeLicense;
            private set
            {
                RaiseAndSetIfChanged(ref activeLicense, value);
                RaisePropertyChanged(nameof(Username));
            }
        }

        public string Username => ActiveLicense?.GetUsername();

        public License FindLicense(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                return null;
            }

            try
            {
                return Validate(License.Load(licenseKey));
            }
            catch (Exception e)
            {
                Log.Warn("Failed to read the licence", e);
                return null;
            }
        }

        private License Validate(License license)
        {
            if (license == null)
            {
                return null;
            }

            var chain = license.Validate()
                .ExpirationDate()
                .And().Signature(EyeSecurityConfig.DefaultPublicKey)
                .And().ApplicationVersion(license);
            if (tokenProvider.Credentials is { } credentials)
            {
                chain = chain.And().LicenseUsername(license, credentials.Username);
            }

            var failures = chain.AssertValidLicense().ToArray();
            if (failures.Any())
            {
                Log.Warn($"Licence {license.Id} is not valid: {string.Join("; ", failures.Select(x => x.Message))}");
                return null;
            }

            return license;
        }
    }
}
