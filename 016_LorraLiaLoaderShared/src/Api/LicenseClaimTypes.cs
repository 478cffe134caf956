/*
 * Constant claim-type strings: "license" for Product and "hwid" for Hwid.
 */
namespace LorraLia.Loader.Shared.Api;

public static class LicenseClaimTypes
{
    public const string Product = "license";
    public const string Hwid = "hwid";
}
