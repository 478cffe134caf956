/*
 * Server reply record carrying a version, license text, token, and an assembly-name-to-key map;
 * empty values by default.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record LicenseResponse
{
    public Version ServerVersion { get; set; } = EyeSharedConstants.DummyVersion;
    public string License { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();
}
