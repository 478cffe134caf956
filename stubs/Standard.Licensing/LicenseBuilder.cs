// Stand-in for Standard.Licensing's licence builder (the package is not served here).
namespace Standard.Licensing;

public interface ILicenseBuilder
{
    LicenseAttributes AdditionalAttributes { get; }

    ILicenseBuilder WithUniqueIdentifier(Guid id);

    ILicenseBuilder As(LicenseType type);

    ILicenseBuilder ExpiresAt(DateTime date);

    ILicenseBuilder LicensedTo(string name, string email);

    ILicenseBuilder WithAdditionalAttributes(IDictionary<string, string> attributes);

    License CreateAndSignWithPrivateKey(string privateKey, string passPhrase);
}

internal sealed class LicenseBuilder : ILicenseBuilder
{
    private Guid id = Guid.NewGuid();
    private LicenseType type = LicenseType.Standard;
    // Without ExpiresAt the licence is already expired: nothing passes the expiry check by default.
    private DateTime expiration = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
    private Customer customer;

    public LicenseAttributes AdditionalAttributes { get; } = new();

    public ILicenseBuilder WithUniqueIdentifier(Guid value)
    {
        id = value;
        return this;
    }

    public ILicenseBuilder As(LicenseType value)
    {
        type = value;
        return this;
    }

    public ILicenseBuilder ExpiresAt(DateTime date)
    {
        expiration = date.ToUniversalTime();
        return this;
    }

    public ILicenseBuilder LicensedTo(string name, string email)
    {
        customer = new Customer { Name = name, Email = email };
        return this;
    }

    public ILicenseBuilder WithAdditionalAttributes(IDictionary<string, string> attributes)
    {
        foreach (var attribute in attributes)
        {
            AdditionalAttributes.Add(attribute.Key, attribute.Value);
        }

        return this;
    }

    public License CreateAndSignWithPrivateKey(string privateKey, string passPhrase)
    {
        var attributes = new LicenseAttributes();
        foreach (var attribute in AdditionalAttributes)
        {
            attributes.Add(attribute.Key, attribute.Value);
        }

        var license = License.Create(id, type, expiration, customer, attributes);
        license.Sign(privateKey, passPhrase);
        return license;
    }
}
