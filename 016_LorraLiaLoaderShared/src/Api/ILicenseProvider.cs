using Standard.Licensing;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Looks up licences by key and exposes the active one with its username.
/// </summary>
public interface ILicenseProvider
{
    License ActiveLicense { get; }

    string Username { get; }

    License FindLicense(string licenseKey);
}
