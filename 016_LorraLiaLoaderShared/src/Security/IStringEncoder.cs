namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// Turns raw bytes or text into an encoded string.
/// </summary>
public interface IStringEncoder
{
    string EncodeBytes(byte[] rawBytes);

    string EncodeString(string rawText);
}
