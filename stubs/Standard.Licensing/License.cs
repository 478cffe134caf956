// Stand-in for Standard.Licensing's License (the package is not served here): a licence held as
// XML, signed with ECDSA P-256 / SHA-256 over its XML without the Signature element.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Standard.Licensing.Validation;

namespace Standard.Licensing;

public enum LicenseType
{
    Trial = 1,
    Standard = 2
}

public sealed class Customer
{
    public string Name { get; set; }

    public string Email { get; set; }
}

public sealed class License
{
    private const string SignatureElement = "Signature";

    private License()
    {
    }

    public Guid Id { get; private set; }

    public LicenseType Type { get; private set; }

    public DateTime Expiration { get; private set; }

    public Customer Customer { get; private set; }

    public LicenseAttributes AdditionalAttributes { get; private set; } = new();

    public string Signature { get; private set; }

    public static ILicenseBuilder New() => new LicenseBuilder();

    /// <summary>
    /// Reads a licence written by <see cref="ToString"/>; a missing or malformed text throws.
    /// </summary>
    public static License Load(string licenseText)
    {
        if (string.IsNullOrWhiteSpace(licenseText))
        {
            throw new ArgumentException("License text is empty", nameof(licenseText));
        }

        var root = XElement.Parse(licenseText);
        var license = new License
        {
            Id = Guid.Parse((string) root.Element(nameof(Id))),
            Type = Enum.Parse<LicenseType>((string) root.Element(nameof(Type))),
            Expiration = DateTime.Parse((string) root.Element(nameof(Expiration)), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
            Signature = (string) root.Element(SignatureElement)
        };
        if (root.Element(nameof(Customer)) is { } customer)
        {
            license.Customer = new Customer { Name = (string) customer.Element(nameof(Customer.Name)), Email = (string) customer.Element(nameof(Customer.Email)) };
        }

        foreach (var attribute in root.Element(nameof(AdditionalAttributes))?.Elements() ?? [])
        {
            license.AdditionalAttributes.Add((string) attribute.Attribute("name"), attribute.Value);
        }

        return license;
    }

    public IStartValidationChain Validate() => new ValidationChain(this);

    /// <summary>
    /// True only if the licence carries a signature that the given public key (base64
    /// SubjectPublicKeyInfo) verifies over the licence data.
    /// </summary>
    public bool VerifySignature(string publicKey)
    {
        if (string.IsNullOrEmpty(Signature) || string.IsNullOrEmpty(publicKey))
        {
            return false;
        }

        try
        {
            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            return ecdsa.VerifyData(SignedData(), Convert.FromBase64String(Signature), HashAlgorithmName.SHA256);
        }
        catch (Exception e) when (e is FormatException or CryptographicException)
        {
            return false;
        }
    }

    public override string ToString() => ToXml(withSignature: true).ToString(SaveOptions.DisableFormatting);

    internal static License Create(Guid id, LicenseType type, DateTime expiration, Customer customer, LicenseAttributes attributes)
    {
        return new License { Id = id, Type = type, Expiration = expiration, Customer = customer, AdditionalAttributes = attributes };
    }

    /// <summary>
    /// Signs with a base64 PKCS#8 private key, encrypted with the pass phrase when one is given.
    /// </summary>
    internal void Sign(string privateKey, string passPhrase)
    {
        using var ecdsa = ECDsa.Create();
        var keyBytes = Convert.FromBase64String(privateKey);
        if (string.IsNullOrEmpty(passPhrase))
        {
            ecdsa.ImportPkcs8PrivateKey(keyBytes, out _);
        }
        else
        {
            ecdsa.ImportEncryptedPkcs8PrivateKey(passPhrase, keyBytes, out _);
        }

        Signature = Convert.ToBase64String(ecdsa.SignData(SignedData(), HashAlgorithmName.SHA256));
    }

    private byte[] SignedData() => Encoding.UTF8.GetBytes(ToXml(withSignature: false).ToString(SaveOptions.DisableFormatting));

    private XElement ToXml(bool withSignature)
    {
        var root = new XElement(nameof(License),
            new XElement(nameof(Id), Id),
            new XElement(nameof(Type), Type),
            new XElement(nameof(Expiration), Expiration.ToString("O", CultureInfo.InvariantCulture)));
        if (Customer != null)
        {
            root.Add(new XElement(nameof(Customer), new XElement(nameof(Customer.Name), Customer.Name ?? ""), new XElement(nameof(Customer.Email), Customer.Email ?? "")));
        }

        root.Add(new XElement(nameof(AdditionalAttributes), AdditionalAttributes.GetAll().OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => new XElement("Attribute", new XAttribute("name", x.Key), x.Value))));
        if (withSignature && Signature != null)
        {
            root.Add(new XElement(SignatureElement, Signature));
        }

        return root;
    }
}
