namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// Encrypts and decrypts bytes with a key tied to a machine id.
/// </summary>
public interface IKeyedCipher
{
    byte[] Encrypt(string machineId, byte[] bytesToProtect);

    byte[] Decrypt(string machineId, byte[] encryptedBytes);
}
