using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Prism;
using LorraLia.Loader.Shared.Scaffolding;
using LorraLia.Loader.Shared.Security;
using Standard.Licensing;
using Standard.Licensing.Validation;
using Unity;
using Xunit;

namespace LorraLia.Tests.LoaderShared;

public sealed class SecurityServicesTests
{
    private static IUnityContainer CreateContainer()
    {
        var container = new UnityContainer();
        container.AddExtension(new LoaderSharedModule());
        container.AddExtension(new LoaderUnityExtension());
        return container;
    }

    [Fact]
    public void CipherDecryptsWhatItEncrypted()
    {
        var cipher = CreateContainer().Resolve<ICipher>();
        var data = Encoding.UTF8.GetBytes("aura settings payload that spans more than one block");

        var encrypted = cipher.Encrypt("password", data);

        Assert.NotEqual(data, encrypted);
        Assert.Equal(data, cipher.Decrypt("password", encrypted));
    }

    [Fact]
    public void LicenseKeyEncryptionDecryptsWhatItEncrypted()
    {
        var encryption = CreateContainer().Resolve<ILicenseKeyEncryption>();
        var data = Encoding.UTF8.GetBytes("assembly bytes");

        var encrypted = encryption.Encrypt("LICENSE-KEY", data);

        Assert.NotEqual(data, encrypted);
        Assert.Equal(data, encryption.Decrypt("LICENSE-KEY", encrypted));
    }

    [Fact]
    public void UniqueIdIsTheStableSha512OfTheKey()
    {
        var generator = CreateContainer().Resolve<ILicenseUniqueIdGenerator>();

        var id = generator.Generate("abc");

        Assert.Equal(
            "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F",
            id);
        Assert.Equal(id, generator.Generate(Encoding.UTF8.GetBytes("abc")));
    }
}

public sealed class LicenseValidationTests
{
    private static readonly ECDsa SigningKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    private static readonly string PublicKey = Convert.ToBase64String(SigningKey.ExportSubjectPublicKeyInfo());
    private static readonly string PrivateKey = Convert.ToBase64String(SigningKey.ExportPkcs8PrivateKey());

    private static License Issue(Version version)
    {
        var builder = License.New()
            .LicensedTo("Alice", "alice@example.org")
            .ExpiresAt(DateTime.UtcNow.AddDays(30))
            .WithLicenseType(EyeLicenseType.Pro);
        if (version != null)
        {
            builder.WithApplicationVersion(version);
        }

        return License.Load(builder.CreateAndSignWithPrivateKey(PrivateKey, null).ToString());
    }

    private static IValidationFailure[] Validate(License license, string username = "alice")
    {
        return license.Validate()
            .ExpirationDate()
            .And()
            .Signature(PublicKey)
            .And()
            .ApplicationVersion(license)
            .And()
            .LicenseUsername(license, username)
            .AssertValidLicense()
            .ToArray();
    }

    private static Version CurrentVersion => new(EyeSecurityConfig.VersionDefault, 0);

    [Fact]
    public void ValidLicenseKeepsItsTypeAndPasses()
    {
        var license = Issue(CurrentVersion);

        Assert.Empty(Validate(license));
        Assert.Equal(EyeLicenseType.Pro, license.GetLicenseType());
        Assert.Equal("Alice", license.GetUsername());
    }

    [Theory]
    [InlineData(0, 7, "ALICE", true)]
    [InlineData(null, 0, "alice", true)]
    [InlineData(1, 0, "alice", false)]
    [InlineData(0, 0, "bob", false)]
    public void LicenseIsCheckedOnMajorVersionAndUsername(int? majorOffset, int minor, string username, bool accepted)
    {
        var version = majorOffset is { } offset ? new Version(EyeSecurityConfig.VersionDefault + offset, minor) : null;

        var failures = Validate(Issue(version), username);

        if (accepted)
        {
            Assert.Empty(failures);
        }
        else
        {
            Assert.IsType<AssertValidationFailure>(Assert.Single(failures));
        }
    }
}
