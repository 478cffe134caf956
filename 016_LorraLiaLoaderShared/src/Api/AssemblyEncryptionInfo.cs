/*
 * Value type holding four settable strings: an assembly name, an encryption key, and SHA-1 texts
 * for the encrypted and decrypted forms.
 */
namespace LorraLia.Loader.Shared.Api
{
    public struct AssemblyEncryptionInfo
    {
        public string AssemblyName { get; set; }
        public string EncryptionKey { get; set; }
        public string EncryptedSHA1 { get; set; }
        public string DecryptedSHA1 {get; set; }
    }
}
