using System;
using System.Security.Cryptography;
using LorraLia.Loader.Services;
using LorraLia.Loader.Shared.Api;
using LorraLia.Tests.UI;
using Standard.Licensing;
using Unity;
using Xunit;

namespace LorraLia.Tests.Loader;

public class LicenseAccessorTests
{
    [Fact]
    public void WithNoLicenceTheAccessorReportsNone()
    {
        using var container = StartContainer.Create();

        var accessor = container.Resolve<ILicenseAccessor>();

        Assert.Null(accessor.ActiveLicense);
        Assert.Null(accessor.Username);
    }

    [Fact]
    public void ALicenceSignedWithAnotherKeyIsRefusedEvenWhenTheHubHandsItOut()
    {
        using var container = StartContainer.Create();
        using var ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var licenseText = License.New()
            .WithUniqueIdentifier(Guid.NewGuid())
            .As(LicenseType.Standard)
            .ExpiresAt(DateTime.UtcNow.AddYears(1))
            .LicensedTo("user", "user@localhost")
            .CreateAndSignWithPrivateKey(Convert.ToBase64String(ecdsa.ExportPkcs8PrivateKey()), null)
            .ToString();

        container.Resolve<ISecurityTokenProvider>().SetLicense(licenseText);
        var accessor = container.Resolve<ILicenseAccessor>();

        Assert.Null(accessor.ActiveLicense);
        Assert.Null(accessor.FindLicense(licenseText));
    }
}
