using System;
using System.IO;

/// <summary>
/// The inflate step of the hidden-resource chain (StreamDecryptor). Its implementation is not part of this
/// repository and is not rebuilt: hidden strings and payloads stay undecoded, so this always throws.
/// </summary>
internal static class SharedHelpers
{
    public static void Decompress(Stream input, Stream output)
    {
        throw new NotSupportedException("Compressed hidden resources are not decoded in this build.");
    }
}
