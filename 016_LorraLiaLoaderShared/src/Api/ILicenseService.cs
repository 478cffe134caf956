using TordaLor;
using LorraLia.Loader.Shared.Security;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Contract for a license service: the active license, a username and loading a license from a key.
/// </summary>
public interface ILicenseService
{
	LorraLia.Loader.Security.LicenseInfo ActiveLicense { get; }

	string Username { get; }

	LorraLia.Loader.Security.LicenseInfo LoadLicense(string licenseKey);
}
