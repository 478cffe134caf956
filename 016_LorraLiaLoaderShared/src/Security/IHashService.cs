namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// SHA-512 hashing of bytes and UTF-8 text into hex strings.
/// </summary>
public interface IHashService
{
    string ComputeSha512Hex(byte[] inputBytes);

    string HashString(string inputString);

    string EnforceHashString(string md5Str);
}
