/*
 * Certificate settings for HTTPS hosting, naming either certificate files or domains and email for
 * Lettuce. JsonIgnore keeps the derived flags out of Newtonsoft serialization.
 */
using TordaLor.Scaffolding;
using Newtonsoft.Json;

namespace LorraLia.Web.Shared.Hosting;

public sealed record CertificateConfiguration
{
    public string? CertificateFilePath { get; set; }

    public string? PrivateKeyFilePath { get; set; }

    public string? CertificatePassword { get; set; }

    public string[]? LettuceDomainNames { get; set; }

    public string? LettuceEmail { get; set; }

    /// <summary>
    /// A null domain array gives null, which is not equal to false, so this is false.
    /// </summary>
    [JsonIgnore]
    public bool HasLettuceConfig => LettuceDomainNames?.IsEmpty() == false && !string.IsNullOrEmpty(LettuceEmail);

    [JsonIgnore]
    public bool HasCertificate => UsesPemCertificate || UsesPkcs12Certificate;

    /// <summary>
    /// PEM and PKCS#12 are mutually exclusive: a certificate path plus a key path means PEM, while
    /// a certificate path alone means PKCS#12.
    /// </summary>
    [JsonIgnore]
    public bool UsesPemCertificate =>
        !string.IsNullOrEmpty(CertificateFilePath) && !string.IsNullOrEmpty(PrivateKeyFilePath);

    [JsonIgnore]
    public bool UsesPkcs12Certificate => !string.IsNullOrEmpty(CertificateFilePath) && string.IsNullOrEmpty(PrivateKeyFilePath);
}
