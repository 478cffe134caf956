/*
 * Constant key names for the license and Hwid authentication parameters.
 */
namespace LorraLia.Loader.Shared.Api
{
    public static class AuthParameterNames
    {
        public const string License = "license";
        public const string Hwid = "hwid";
    }
}
