/*
 * Static holder for extension methods on the JS runtime, declaring no members.
 */
namespace LorraLia.Web.Shared.Services
{
    using Microsoft.JSInterop;
    using TordaLor.Logging;

    public static class JsRuntimeExtensions
    {
    }
}
