/*
 * Holds the string keys "license" and "hwid" as shared constants.
 */
namespace LorraLia.Loader.Shared.Api;

public static class LicenseFieldNames
{
    public const string License = "license";
    public const string Hwid = "hwid";
}
