/*
 * Symmetric contract: bytes encrypted with a license key string are recovered by decrypting with
 * that same string.
 */
namespace LorraLia.Loader.Shared.Security
{
    public interface ILicenseKeyEncryption
    {
        byte[] Decrypt(string licenseKey, byte[] buffer);
        
        byte[] Encrypt(string licenseKey, byte[] buffer);
    }
}
