/*
 * Holds two fixed version strings, for the file and the product.
 */
namespace TordaLor.Native;

internal static class HelpConstants
{
    public const string FileProductVersion = "6.5.1.0";
    public const string ProductVersion = "3.4.0.0";
}
