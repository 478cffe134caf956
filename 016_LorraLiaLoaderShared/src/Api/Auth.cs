/*
 * Constants give one shared spelling for the license and hwid keys.
 */
namespace LorraLia.Loader.Shared.Api
{
    public static class Auth
    {
        public const string License = "license";
        public const string Hwid = "hwid";
    }
}
