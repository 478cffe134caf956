namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Loader and server share these field names, so changing either value breaks requests between
/// mismatched builds.
/// </summary>
public static class RequestFieldNames
{
    public const string LckLicense= "license";
    public const string LckHWID = "hwid";
}
