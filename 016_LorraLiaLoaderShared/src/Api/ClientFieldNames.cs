/*
 * Exposes the fixed lowercase keys "license" and "hwid" as shared compile-time constants.
 */
namespace LorraLia.Loader.Shared.Api;

public static class ClientFieldNames
{
    public const string License = "license";

    public const string Hwid = "hwid";
}
