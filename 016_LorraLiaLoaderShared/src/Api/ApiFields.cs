/*
 * Names the field keys "license" and "hwid" as shared string constants.
 */
namespace LorraLia.Loader.Shared.Api;

public static class ApiFields
{
	public const string LicenseKey = "license";
	public const string HwidKey = "hwid";
}
