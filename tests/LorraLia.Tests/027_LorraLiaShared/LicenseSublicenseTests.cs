using System;
using System.Security.Cryptography;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Sharing;
using Standard.Licensing;
using Xunit;

namespace LorraLia.Tests.Shared
{
    public class LicenseSublicenseTests
    {
        private static License SignAndReload(Func<ILicenseBuilder, ILicenseBuilder> configure)
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var builder = configure(License.New().WithUniqueIdentifier(Guid.NewGuid()).ExpiresAt(DateTime.UtcNow.AddDays(1)));
            var license = builder.CreateAndSignWithPrivateKey(Convert.ToBase64String(key.ExportPkcs8PrivateKey()), null);
            return License.Load(license.ToString());
        }

        [Fact]
        public void SublicensedSharesTravelInsideTheSignedLicense()
        {
            var shares = new UserSublicensesProperties
            {
                Shares = [new SublicensedShareProperties { ShareId = new AuraShareId("fishing"), Duration = TimeSpan.FromDays(30), MaximumSessions = 3, ProductFeatures = ["cv"] }],
            };

            var license = SignAndReload(x => x.WithShareSublicenses(shares).WithSublicenseType("Share"));

            var share = Assert.Single(license.GetShareSublicenses().Shares);
            Assert.Equal(new AuraShareId("fishing"), share.ShareId);
            Assert.Equal(3, share.MaximumSessions);
            Assert.Equal(new[] { "cv" }, share.ProductFeatures);
            Assert.Equal("Share", license.GetSublicenseType());
        }

        [Fact]
        public void ALicenseWithoutSublicenseAttributesReadsAsEmptyAndOneSession()
        {
            var license = SignAndReload(x => x.WithShareSublicenses(null));

            Assert.Empty(license.GetShareSublicenses().Shares);
            Assert.Equal(LicenseExtensions.SublicenseTypeNone, license.GetSublicenseType());
            Assert.Equal(1, license.GetMaximumSessions());
        }
    }
}
