/*
 * Shared constant key names under which license and hwid values travel in requests.
 */
namespace LorraLia.Loader.Shared.Api;

public static class RequestKeys {
    public const string LicenseKey = "license";
    
    public const string HwidKey = "hwid";
}
