/*
 * Turns raw bytes, or a string, into a deterministic identifier string.
 */
namespace LorraLia.Loader.Shared.Security
{
    public interface ILicenseUniqueIdGenerator
    {
        string Generate(byte[] data);

        string Generate(string key);
    }
}
